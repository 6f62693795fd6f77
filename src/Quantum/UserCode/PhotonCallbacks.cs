/*
 * Relays Photon networking callbacks, received as methods on this Unity component, to static C#
 * events. Other code can then subscribe without holding a reference to the component. Each
 * callback forwards its argument unchanged and does nothing when no handler is attached. Joining
 * the room and a player connecting or disconnecting also raise RoomUsersChanged after the specific
 * event, and leaving the room raises only RoomUsersChanged.
 */
using System;
using UnityEngine;

namespace Quantum.Networking
{
    public class PhotonCallbacks : MonoBehaviour
    {
        /// <summary>
        /// These events are static and shared by every instance of this component. If two instances
        /// receive the same callback, each handler runs once per instance.
        /// </summary>
        public static event Action ConnectedToMaster;
        public static event Action<DisconnectCause> FailedToConnectToPhoton;
        public static event Action<DisconnectCause> ConnectionFailed;
        public static event Action DisconnectedFromPhoton;
        public static event Action<string> CustomAuthenticationFailed;
        public static event Action JoinedRoom;
        public static event Action CreateRoom;
        /// <summary>
        /// The object arrays are passed on exactly as received, and their contents are not checked
        /// here.
        /// </summary>
        public static event Action<object[]> PhotonCreateRoomFailed;
        public static event Action<object[]> PhotonJoinRoomFailed;
        public static event Action<object[]> PhotonRandomJoinFailed;
        public static event Action<PhotonPlayer> PhotonPlayerConnected;
        public static event Action<PhotonPlayer> PhotonPlayerDisconnected;
        public static event Action RoomUsersChanged;

        public void OnConnectedToMaster() => ConnectedToMaster?.Invoke();

        public void OnFailedToConnectToPhoton(DisconnectCause cause) => FailedToConnectToPhoton?.Invoke(cause);

        public void OnConnectionFail(DisconnectCause cause) => ConnectionFailed?.Invoke(cause);

        public void OnDisconnectedFromPhoton() => DisconnectedFromPhoton?.Invoke();

        public void OnCustomAuthenticationFailed(string debugMessage) => CustomAuthenticationFailed?.Invoke(debugMessage);

        /// <summary>
        /// RoomUsersChanged follows JoinedRoom, so its handlers run after the join handlers.
        /// </summary>
        public void OnJoinedRoom()
        {
            JoinedRoom?.Invoke();
            RoomUsersChanged?.Invoke();
        }

        public void OnCreatedRoom() => CreateRoom?.Invoke();

        public void OnPhotonCreateRoomFailed(object[] codeAndMsg) => PhotonCreateRoomFailed?.Invoke(codeAndMsg);

        public void OnPhotonJoinRoomFailed(object[] codeAndMsg) => PhotonJoinRoomFailed?.Invoke(codeAndMsg);

        public void OnPhotonRandomJoinFailed(object[] codeAndMsg) => PhotonRandomJoinFailed?.Invoke(codeAndMsg);

        public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            PhotonPlayerConnected?.Invoke(newPlayer);
            RoomUsersChanged?.Invoke();
        }

        public void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            PhotonPlayerDisconnected?.Invoke(otherPlayer);
            RoomUsersChanged?.Invoke();
        }

        /// <summary>
        /// Leaving has no dedicated event, so listeners of RoomUsersChanged are the only ones told.
        /// </summary>
        public void OnLeftRoom() => RoomUsersChanged?.Invoke();
    }
}
