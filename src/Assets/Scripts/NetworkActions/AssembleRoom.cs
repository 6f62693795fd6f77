/*
 * Gets this client into a fresh hidden Photon room, fills it with players supplied by caller
 * delegates, and waits for a start time shared by every client. Start picks an entry route from
 * the connection state. The ConnectedToMaster and CreateRoom events then advance State, while
 * Update, polled each frame, runs the Created logic and reports completion. The master client
 * writes a start flag and start time into the room's custom properties, and each client finishes
 * once Photon time passes that start time. Callbacks stay subscribed from Start until Update sees
 * a terminal state.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Quantum.Networking;
using Quantum.Retimed.Util;
using UnityEngine;

public class AssembleRoom: INetworkAction {
    public enum AssembleRoomState {
        LeavingRoom,
        Creating,
        Created,
        Finished,
        Canceling,
        Canceled,
        Error,
    }

    /// <summary>
    /// Offset passed to QuantumRoomHelper.AddTime that places the shared start time ahead of the
    /// current Photon time once the room is full.
    /// </summary>
    public const float FinalCountDown = 4;
    /// <summary>
    /// Gap in Time.unscaledTime between requests for missing players, so Update tops up a short
    /// room at most once per interval.
    /// </summary>
    public const float WaitDuration = 10;

    public AssembleRoomState State;
    /// <summary>
    /// Ids collected by the latest RequestAdditionalPlayers call, which resets the list on each
    /// call. CreateRoom also passes it as expected users, so it is empty on the first creation
    /// after Start.
    /// </summary>
    private List<string> _expectedUser;
    /// <summary>
    /// Time.unscaledTime after which Update may request missing players again.
    /// </summary>
    private float _nextSearch;
    private int _targetPlayerCount;
    private bool _subscribedToCallbacks;
    private Func<string> _onRequestAdditionalPlayer;
    private Func<string[]> _onRequestInitialPlayers;

    public bool HasFinishedWithError => State == AssembleRoomState.Error;
    public bool HasFinishedSuccessfully => State == AssembleRoomState.Finished;
    /// <summary>
    /// Canceled counts as finished but is neither success nor error, so callers must use the other
    /// two flags to tell outcomes apart.
    /// </summary>
    public bool HasFinished => State == AssembleRoomState.Finished || State == AssembleRoomState.Error || State == AssembleRoomState.Canceled;
    public string ErrorMessageTerm { get; set; }
    public string ErrorCode { get; set; }

    public void Cancel() {
        PhotonNetwork.LeaveRoom();
        State = AssembleRoomState.Canceled;
    }

    /// <summary>
    /// Resets per-run state and subscribes to Photon events before choosing a route. It either
    /// connects first, leaves the current room first, or creates the room at once. In the first two
    /// routes creation is left to the ConnectedToMaster handler, so State stays LeavingRoom until
    /// then.
    /// </summary>
    public void Start(int targetPlayerCount, Func<string[]> onRequestInitialPlayers, Func<string> onRequestAdditionalPlayer) {
        _onRequestInitialPlayers = onRequestInitialPlayers;
        _onRequestAdditionalPlayer = onRequestAdditionalPlayer;
        _targetPlayerCount         = targetPlayerCount;
        _expectedUser              = new List<string>();
        SubscribeToCallbacks();
        // No top-up request can happen until WaitDuration after Start, which gives the initial
        // players time to arrive.
        _nextSearch = Time.unscaledTime + WaitDuration;
        State       = AssembleRoomState.LeavingRoom;


        ErrorCode        = null;
        ErrorMessageTerm = null;

        if (!PhotonNetwork.connected) {
            PhotonNetwork.ConnectUsingSettings(QuantumRoom.NETWORK_VERSION);
        } else if (PhotonNetwork.inRoom) {
            PhotonNetwork.LeaveRoom();
        } else {
            CreateRoom();
        }
    }

    public void SubscribeToCallbacks() {
        PhotonCallbacks.ConnectedToMaster                += CreateRoom;
        PhotonCallbacks.FailedToConnectToPhoton          += FailedToConnectToPhoton;
        PhotonCallbacks.CreateRoom                       += OnCreateRoom;
        PhotonCallbacks.PhotonCreateRoomFailed           += OnCreateRoomFailed;
        PhotonCallbacks.PhotonPlayerConnected            += OnOtherPlayerJoined;
        PhotonCallbacks.PhotonPlayerDisconnected         += OnOtherPlayerLeft;
        _subscribedToCallbacks                           =  true;
    }

    public void UnsubscribeToCallbacks() {
        PhotonCallbacks.ConnectedToMaster                -= CreateRoom;
        PhotonCallbacks.FailedToConnectToPhoton          -= FailedToConnectToPhoton;
        PhotonCallbacks.CreateRoom                       -= OnCreateRoom;
        PhotonCallbacks.PhotonCreateRoomFailed           -= OnCreateRoomFailed;
        PhotonCallbacks.PhotonPlayerConnected            -= OnOtherPlayerJoined;
        PhotonCallbacks.PhotonPlayerDisconnected         -= OnOtherPlayerLeft;
        _subscribedToCallbacks                           =  false;
    }

    /// <summary>
    /// Returns true once the action is done and unsubscribes from Photon events on that same call.
    /// LeavingRoom and Creating only wait for callbacks.
    /// </summary>
    public bool Update() {
        bool finished = false;
        switch (State) {
            case AssembleRoomState.LeavingRoom:
            case AssembleRoomState.Creating:
            case AssembleRoomState.Canceling:
                break;
            case AssembleRoomState.Created:
                // Created can be set before the client reports being in the room; until then
                // nothing is checked.
                if (!PhotonNetwork.inRoom) {
                    return false;
                }

                var room = PhotonNetwork.room;

                bool allReady;
                // A missing key leaves allReady false, which means no start is scheduled.
                QuantumRoomHelper.TryGetValue<bool>(room.CustomProperties, QuantumRoom.MATCH_START_KEY, out allReady);

                if (allReady) {
                    if (QuantumRoomHelper.TryGetValue<double>(room.CustomProperties, QuantumRoom.MATCH_START_TIME, out var startTime)) {
                        var totalMilliseconds = QuantumRoomHelper.SubtractTime(startTime, PhotonNetwork.time);

                        // Only the master client hides the room, and only while it is still open
                        // and SubtractTime puts the start less than 5 away. This takes it out of
                        // lobby listings just before the match begins.
                        if (PhotonNetwork.isMasterClient &&
                            totalMilliseconds < 5 &&
                            room.IsOpen) {
                            room.IsVisible = false;
                        }

                        // Every client, master or not, finishes once Photon server time has passed
                        // the shared start time.
                        if (QuantumRoomHelper.IsBigger(PhotonNetwork.time, startTime)) {
                            finished = true;
                        }
                    } else {
                        // A start flag without a start time ends the wait at once.
                        finished = true;
                    }

                    if (finished) {
                        State = AssembleRoomState.Finished;
                    }

                    break;
                }

                // On the master this may set the start flag because the room just filled. The flag
                // is then read again, and if it is set the top-up logic below is skipped for this
                // frame.
                CheckForStart();
                QuantumRoomHelper.TryGetValue<bool>(room.CustomProperties, QuantumRoom.MATCH_START_KEY, out allReady);
                if (allReady) {
                    break;
                }

                var  matchType     = QuantumRoom.GetRoomMatchType();
                byte maxPlayerCount = (byte)QuantumRoomHelper.MaxPlayerCount(matchType);
                // While waiting, capacity is raised to the maximum for the current match type and
                // the room is listed, so players beyond the requested ones can join.
                PhotonNetwork.room.MaxPlayers = maxPlayerCount;
                room.IsVisible                = true;
                if (PhotonNetwork.room.PlayerCount < _targetPlayerCount &&
                    _nextSearch < Time.unscaledTime) {
                    // Example: with a target of 4 and 2 present after the timer expires, this
                    // requests 2 ids and sets the next request WaitDuration later.
                    var missingPlayer = _targetPlayerCount - PhotonNetwork.room.PlayerCount;
                    _nextSearch = Time.unscaledTime + WaitDuration;
                    Debug.Log($"add {missingPlayer} new players");
                    RequestAdditionalPlayers(missingPlayer);
                }

                break;
            case AssembleRoomState.Finished:
            case AssembleRoomState.Canceled:
            case AssembleRoomState.Error:
                finished = true;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if (finished) {
            UnsubscribeToCallbacks();
        }

        return finished;
    }

    /// <summary>
    /// Called directly from Start or by the ConnectedToMaster event. The room is created hidden,
    /// with MaxPlayers equal to the target and a fresh GUID under NEXT_ROOM_KEY, which OnlineRoom
    /// later checks to mark its snapshot valid.
    /// </summary>
    public void CreateRoom() {
        State = AssembleRoomState.Creating;
        Hashtable customProperties = new Hashtable();
        customProperties.Add(QuantumRoom.NEXT_ROOM_KEY, Guid.NewGuid().ToString());
        RoomOptions roomOptions = new RoomOptions() {
            IsVisible = false,
            IsOpen = true,
            PublishUserId = true,
            MaxPlayers = (byte) _targetPlayerCount,
            CustomRoomProperties = customProperties
        };
        PhotonNetwork.CreateRoom(null, roomOptions, QuantumRoom.DefaultLobby, _expectedUser.ToArray());
    }

    /// <summary>
    /// Photon supplies the failure details as an object array; here they are only logged, and
    /// ErrorCode stays null.
    /// </summary>
    private void OnCreateRoomFailed(object[] obj) {
        State            = AssembleRoomState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        Debug.LogError("Creating room failed " + string.Join(",", obj));
    }

    /// <summary>
    /// Initial players are requested only once the room exists, because RequestInitialPlayers
    /// writes expected users on PhotonNetwork.room.
    /// </summary>
    private void OnCreateRoom() {
        State = AssembleRoomState.Created;
        RequestInitialPlayers();
        Debug.Log("On Room Created properties: " + DebugUtil.ToDebugString(PhotonNetwork.room.CustomProperties));
    }

    public void FailedToConnectToPhoton(DisconnectCause cause) {
        State            = AssembleRoomState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        // Stores the cause's numeric value, whereas JoinRoom stores the enum name.
        ErrorCode        = ((int) cause).ToString();
        Debug.LogError($"Couldn't connect to Master Server {cause}");
    }

    private void OnOtherPlayerJoined(PhotonPlayer player) {
        QuantumRoom.DebugRoomStats();
        Debug.Log($"OtherPlayer Joined ID: {player.UserId}");
        // Only the master client evaluates the start condition when someone joins.
        if (PhotonNetwork.isMasterClient) {
            Debug.Log("Player properties " + DebugUtil.ToDebugString(player.CustomProperties));
            CheckForStart();
        }
    }

    private void OnOtherPlayerLeft(PhotonPlayer otherPlayer) {
        Debug.Log("Player " + otherPlayer.NickName + ", " + otherPlayer.UserId + "  left");
        // Asks for one replacement at once, without waiting for _nextSearch.
        RequestAdditionalPlayers(1);
    }

    /// <summary>
    /// Calls the delegate once per missing slot. A missing delegate, or any null or empty id, puts
    /// the action into Error and leaves the room's expected users untouched. On success the room's
    /// expected users become only the newly collected ids.
    /// </summary>
    public void RequestAdditionalPlayers(int count) {
        if (_onRequestAdditionalPlayer == null) {
            ErrorMessageTerm = "Menu/NotEnougthPlayers";
            State = AssembleRoomState.Error;
            return;
        }

        _expectedUser.Clear();
        for (int i = 0; i < count; i++) {
            var playerId = _onRequestAdditionalPlayer();

            if (string.IsNullOrEmpty(playerId)) {
                ErrorMessageTerm = "Menu/NotEnougthPlayers";
                State            = AssembleRoomState.Error;
                return;
            }

            _expectedUser.Add(playerId);
        }

        PhotonNetwork.room.SetExpectedUsers(_expectedUser.ToArray());
    }

    /// <summary>
    /// A missing delegate and a null result both fail the action; an empty array is passed on as
    /// is.
    /// </summary>
    public void RequestInitialPlayers() {
        var ids = _onRequestInitialPlayers?.Invoke();

        if (ids == null) {
            ErrorMessageTerm = "Menu/NotEnougthPlayers";
            State            = AssembleRoomState.Error;
            return;
        }

        PhotonNetwork.room.SetExpectedUsers(ids);
    }

    /// <summary>
    /// Does nothing on non-master clients. When the room holds exactly the target count, it
    /// schedules a start FinalCountDown ahead unless a start is already scheduled no later than
    /// that. Otherwise it withdraws any scheduled start.
    /// </summary>
    public void CheckForStart() {
        if (PhotonNetwork.isMasterClient) {
            var room = PhotonNetwork.room;

            QuantumRoomHelper.TryGetValue<bool>(room.CustomProperties, QuantumRoom.MATCH_START_KEY, out var allReady);
            QuantumRoomHelper.TryGetValue<double>(room.CustomProperties, QuantumRoom.MATCH_START_TIME, out var startTime);

            if (room.PlayerCount == _targetPlayerCount) {
                // All are here
                var newStart = QuantumRoomHelper.AddTime(PhotonNetwork.time, FinalCountDown);
                // newStart moves forward with each call, so an earlier stored start is kept and
                // only a later one is pulled in; this stops the countdown from restarting every
                // frame.
                if (!allReady ||
                    QuantumRoomHelper.IsBigger(startTime, newStart)) {
                    Hashtable hash = new Hashtable();
                    hash.Add(QuantumRoom.MATCH_START_KEY, true);
                    hash.Add(QuantumRoom.MATCH_START_TIME, newStart);
                    room.SetCustomProperties(hash);
                }
            } else if (allReady) {
                // Not everyone is here, cancel the start
                Hashtable hash = new Hashtable();
                // Only the flag is cleared; the old start time stays in the properties until the
                // room fills again and overwrites it.
                hash.Add(QuantumRoom.MATCH_START_KEY, false);
                room.SetCustomProperties(hash);
            }
        }
    }
}
