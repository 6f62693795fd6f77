/*
 * Creates a new hidden Photon room with a fresh GUID under NEXT_ROOM_KEY, connecting or leaving
 * the current room first when needed. Start chooses the route, and Photon events move State to
 * Created or Error. Update, polled by the caller, reports completion and removes the event
 * handlers.
 */
using System;
using ExitGames.Client.Photon;
using Quantum.Networking;
using UnityEngine;

public class CreateRoom : INetworkAction {
    public enum CreateRoomState {
        LeavingRoom,
        Creating,
        Created,
        Error,
        Canceled,
    }

    public CreateRoomState State;

    public bool HasFinishedWithError => State == CreateRoomState.Error;
    public bool HasFinishedSuccessfully => State == CreateRoomState.Created;
    public bool HasFinished => State == CreateRoomState.Created || State == CreateRoomState.Error || State == CreateRoomState.Canceled;
    public string ErrorMessageTerm { get; set; }
    public string ErrorCode { get; set; }
    /// <summary>
    /// Guards registration so repeated Start calls don't add the handlers twice, and unregistering
    /// without registering does nothing.
    /// </summary>
    private bool _callbackRegistered;

    public void Start() {
        ErrorMessageTerm = null;
        ErrorCode        = null;
        State            = CreateRoomState.LeavingRoom;
        RegisterCallbacks();

        // When the client must connect or leave a room first, creation is left to the
        // ConnectedToMaster handler.
        if (!PhotonNetwork.connected) {
            PhotonNetwork.ConnectUsingSettings(QuantumRoom.NETWORK_VERSION);
        } else if (PhotonNetwork.inRoom) {
            PhotonNetwork.LeaveRoom();
        } else {
            PerformCreateRoom();
        }
    }

    private void RegisterCallbacks() {
        if (!_callbackRegistered) {
            PhotonCallbacks.ConnectedToMaster      += OnConnectedToMaster;
            PhotonCallbacks.CreateRoom             += OnCreatedRoom;
            PhotonCallbacks.PhotonCreateRoomFailed += OnCreateRoomFailed;
            _callbackRegistered                    =  true;
        }
    }

    private void UnregisterCallbacks() {
        if (_callbackRegistered) {
            PhotonCallbacks.ConnectedToMaster      -= OnConnectedToMaster;
            PhotonCallbacks.CreateRoom             -= OnCreatedRoom;
            PhotonCallbacks.PhotonCreateRoomFailed -= OnCreateRoomFailed;
            _callbackRegistered                    =  false;
        }
    }

    public bool Update() {
        // Only Created, Error and Canceled end the action; Creating and LeavingRoom keep it
        // running.
        bool retValue = State == CreateRoomState.Error || State == CreateRoomState.Created || State == CreateRoomState.Canceled;
        if (retValue) {
            UnregisterCallbacks();
        }
        return retValue;
    }

    /// <summary>
    /// Only stops listening for events; nothing is sent to Photon here.
    /// </summary>
    public void Cancel() {
        State = CreateRoomState.Canceled;
        UnregisterCallbacks();
    }

    private void OnConnectedToMaster() {
        PerformCreateRoom();
    }

    public void PerformCreateRoom() {
        State                        = CreateRoomState.Creating;
        Hashtable customProperties   = new Hashtable();
        customProperties.Add(QuantumRoom.NEXT_ROOM_KEY, Guid.NewGuid().ToString());
        RoomOptions roomOptions = new RoomOptions() {
            IsVisible = false,
            IsOpen = true,
            PublishUserId = true,
            MaxPlayers = 5,
            CustomRoomProperties = customProperties
        };
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    public void OnCreatedRoom() {
        State = CreateRoomState.Created;
    }

    /// <summary>
    /// Expects the code at index 0 and the message at index 1. The code string becomes ErrorCode,
    /// which NetworkMessages can show.
    /// </summary>
    public void OnCreateRoomFailed(object[] codeAndMessage) {
        State            = CreateRoomState.Error;
        ErrorMessageTerm = "Menu/CreateRoomFailed";
        ErrorCode = codeAndMessage[0].ToString();
        Debug.LogError($"Create Room Failed code: {codeAndMessage[0]} message {codeAndMessage[1]}");
    }
}
