/*
 * Joins an existing Photon room by id in a given cloud region, and can then wait for the room's
 * scheduled match start. Start inspects the connection and connects, disconnects, leaves the room
 * or joins directly. The DisconnectedFromPhoton and ConnectedToMaster handlers carry the chain on
 * to the join. Once joined, Update polls the start flag and start time the master writes into the
 * room properties. Any failure event sets Error with a localization term and code.
 */
using ExitGames.Client.Photon;
using I2.Loc;
using Quantum.Networking;
using Quantum.Retimed.Util;
using UnityEngine;

public class JoinRoom : INetworkAction {
    public enum JoinRoomState {
        LeavingRoom,
        Joining,
        Joined,
        Finished,
        Error,
        Canceled,
    }

    public JoinRoomState State;
    public bool HasFinishedWithError { get { return State == JoinRoomState.Error; } }
    public bool HasFinishedSuccessfully { get { return State == JoinRoomState.Finished; } }
    public bool HasFinished { get { return State == JoinRoomState.Error || State == JoinRoomState.Canceled || State == JoinRoomState.Finished; } }
    public string ErrorMessageTerm { get; set; }
    public string ErrorCode { get; set; }
    public string RoomID;
    public CloudRegionCode Region;
    public bool WaitForGameStart;
    private bool _callbackRegistered;

    public void Start(CloudRegionCode region, string roomID, bool waitForGameStart) {
        RoomID = roomID;
        Region = region;
        WaitForGameStart = waitForGameStart;
        ErrorMessageTerm = null;
        ErrorCode        = null;
        State            = JoinRoomState.LeavingRoom;
        RegisterCallbacks();

        // A disconnected client connects to the region. A client on another region disconnects so
        // the DisconnectedFromPhoton handler reconnects to the right one, and one in a room leaves
        // it and waits for ConnectedToMaster. Otherwise it joins at once. Any in-between
        // connection state also disconnects to start over.
        if (PhotonNetwork.connectionState == ConnectionState.Disconnected) {
            ConnectToRegionServer();
        } else if (PhotonNetwork.connectedAndReady) {
            if (PhotonNetwork.CloudRegion != region) {
                PhotonNetwork.Disconnect();
            } else if (PhotonNetwork.inRoom) {
                PhotonNetwork.LeaveRoom();
            } else {
                PerformJoinRoom();
            }
        } else {
            PhotonNetwork.Disconnect();
        }
    }

    private void RegisterCallbacks() {
        if (!_callbackRegistered) {
            PhotonCallbacks.JoinedRoom             += OnJoinedRoom;
            // While registered, every disconnect triggers a reconnect to Region, which is how the
            // region switch in Start completes.
            PhotonCallbacks.DisconnectedFromPhoton += ConnectToRegionServer;
            PhotonCallbacks.FailedToConnectToPhoton += FailedToConnectToPhoton;
            PhotonCallbacks.ConnectionFailed       += ConnectionFailed;
            PhotonCallbacks.PhotonJoinRoomFailed   += OnJoinRoomFailed;
            PhotonCallbacks.ConnectedToMaster      += OnConnectedToMaster;
            _callbackRegistered = true;
        }
    }

    private void UnregisterCallbacks() {
        if (_callbackRegistered) {
            PhotonCallbacks.JoinedRoom             -= OnJoinedRoom;
            PhotonCallbacks.DisconnectedFromPhoton -= ConnectToRegionServer;
            PhotonCallbacks.FailedToConnectToPhoton -= FailedToConnectToPhoton;
            PhotonCallbacks.ConnectionFailed       -= ConnectionFailed;
            PhotonCallbacks.PhotonJoinRoomFailed   -= OnJoinRoomFailed;
            PhotonCallbacks.ConnectedToMaster      -= OnConnectedToMaster;
            _callbackRegistered = false;
        }
    }

    public bool Update() {
        // Only reached when WaitForGameStart put the action into Joined. As in AssembleRoom, the
        // action finishes on a start flag with a passed start time, or on a flag with no start
        // time.
        if (State == JoinRoomState.Joined && PhotonNetwork.inRoom) {
            var room = PhotonNetwork.room;

            // A missing key leaves allReady false, so the action keeps waiting.
            QuantumRoomHelper.TryGetValue<bool>(room.CustomProperties, QuantumRoom.MATCH_START_KEY, out var allReady);

            if (allReady) {
                if (QuantumRoomHelper.TryGetValue<double>(room.CustomProperties, QuantumRoom.MATCH_START_TIME, out var startTime)) {
                    if (QuantumRoomHelper.IsBigger(PhotonNetwork.time, startTime)) {
                        State = JoinRoomState.Finished;
                    }
                } else {
                    State = JoinRoomState.Finished;
                }
            }
        }

        bool retValue = HasFinished;
        if (retValue) {
            UnregisterCallbacks();
        }
        return retValue;
    }

    public void Cancel() {
        State = JoinRoomState.Canceled;
        UnregisterCallbacks();
    }

    // Step 1
    private void ConnectToRegionServer() {
        // A false return means the connect request was not sent, so the error is recorded here.
        if (!PhotonNetwork.ConnectToRegion(Region, QuantumRoom.NETWORK_VERSION)) {
            State            = JoinRoomState.Error;
            ErrorMessageTerm = "Menu/ConnectionFailed";
        }
    }

    // Step 2
    private void OnConnectedToMaster() {
        PerformJoinRoom();
    }

    // Step 3
    public void PerformJoinRoom() {
        State = JoinRoomState.Joining;
        PhotonNetwork.JoinRoom(RoomID);
    }
    
    // Step 4
    public void OnJoinedRoom() {
        // Without WaitForGameStart the action ends as soon as the room is joined.
        if (WaitForGameStart) {
            State = JoinRoomState.Joined;
        } else {
            State = JoinRoomState.Finished;
        }

        Debug.Log("Waiting for players");
    }

    /// <summary>
    /// Photon passes the code at index 0 and the message at index 1.
    /// </summary>
    public void OnJoinRoomFailed(object[] codeAndMessage) {
        Debug.LogError($"Joining Room Failed code: {codeAndMessage[0]} message {codeAndMessage[1]}");
        State            = JoinRoomState.Error;
        ErrorMessageTerm = "Menu/JoinRoomFailed";
        ErrorCode = codeAndMessage[0].ToString();
    }

    private void ConnectionFailed(DisconnectCause cause) {
        Debug.LogError($"ConnectionFailed cause: {cause}");
        State            = JoinRoomState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        // Stores the cause's enum name rather than its number.
        ErrorCode        = cause.ToString();
    }
    
    private void FailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.LogError($"ConnectionFailed cause: {cause}");
        State = JoinRoomState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        ErrorCode        = cause.ToString();
    }
}
