/*
 * Moves the players listed in an OnlineRoom into the room named by its NextRoomID and waits until
 * the match start is signalled. Start subscribes to the Photon callbacks, which move State forward
 * on join, create, failure and disconnect. Update, which the owner calls every frame, performs the
 * join-or-create once the client is back on the master server and ready. After that, the master
 * client decides when to start, and other clients wait for its START_GAME property. Update
 * unsubscribes the callbacks when it first reports finished.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Photon;
using Quantum.Networking;
using Steam;
using UnityEngine;

public class RejoinNewRoom : INetworkAction
{
    public enum RejoinNewRoomState
    {
        LeavingRoom,
        JoinOrCreateRoom,
        WaitingForOtherPlayers,
        Success,
        Error
    }

    /// <summary>
    /// The callbacks below write this field, and Update reads it on each poll.
    /// </summary>
    public RejoinNewRoomState State;

    private OnlineRoom Room;

    public bool HasFinishedWithError => State == RejoinNewRoomState.Error;
    public bool HasFinishedSuccessfully => State == RejoinNewRoomState.Success;
    public bool HasFinished => State == RejoinNewRoomState.Success || State == RejoinNewRoomState.Error;
    public string ErrorMessageTerm { get; set; }
    public string ErrorCode { get; set; }

    private bool _subscribedToCallbacks;

    private bool _isReady;

    /// <summary>
    /// An invalid room goes straight to Error without subscribing; the next Update still reports
    /// finished and unsubscribes, and removing handlers that were never added does nothing. Nothing
    /// here leaves the current room: Update waits in LeavingRoom until the client is back on the
    /// master server.
    /// </summary>
    public void Start(OnlineRoom room, bool waitForIsReady)
    {
        Room = room;

        if (!Room.Valid)
        {
            ErrorMessageTerm = "Menu/JoinRoomFailed";
            ErrorCode = "Room not valid";
            State = RejoinNewRoomState.Error;
            Debug.LogError("Room not valid");
            return;
        }

        Debug.Log("Start RejoinNewRoom");

        SubscribeToCallbacks();

        ErrorMessageTerm = null;
        ErrorCode = null;
        State = RejoinNewRoomState.LeavingRoom;
        _isReady = false;
    }

    /// <summary>
    /// Publishes PLAYER_READY only once per Start, because _isReady is reset only there.
    /// </summary>
    public void SetReady()
    {
        if (!_isReady)
        {
            Hashtable changedProperties = new Hashtable();
            changedProperties[QuantumRoom.PLAYER_READY] = true;
            PhotonNetwork.player.SetCustomProperties(changedProperties, null, false);
            _isReady = true;
        }
    }

    public void Cancel()
    {
    }

    public void SubscribeToCallbacks()
    {
        PhotonCallbacks.DisconnectedFromPhoton += OnDisconnected;
        PhotonCallbacks.ConnectionFailed += OnConnectionFailed;
        PhotonCallbacks.FailedToConnectToPhoton += OnConnectionFailed;
        PhotonCallbacks.CustomAuthenticationFailed += AuthenticationFailed;
        PhotonCallbacks.JoinedRoom += OnJoinedRoom;
        PhotonCallbacks.PhotonJoinRoomFailed += OnJoinRoomFailed;
        PhotonCallbacks.CreateRoom += OnCreateRoom;

        _subscribedToCallbacks = true;
    }


    public void UnsubscribeToCallbacks()
    {
        PhotonCallbacks.DisconnectedFromPhoton -= OnDisconnected;
        PhotonCallbacks.ConnectionFailed -= OnConnectionFailed;
        PhotonCallbacks.FailedToConnectToPhoton -= OnConnectionFailed;
        PhotonCallbacks.CustomAuthenticationFailed -= AuthenticationFailed;
        PhotonCallbacks.JoinedRoom -= OnJoinedRoom;
        PhotonCallbacks.PhotonJoinRoomFailed -= OnJoinRoomFailed;
        PhotonCallbacks.CreateRoom -= OnCreateRoom;
        _subscribedToCallbacks = false;
    }

    public bool Update()
    {
        bool finished = false;
        switch (State)
        {
            case RejoinNewRoomState.LeavingRoom:
                // JoinOrCreateRoom is only called once the client is back on the master server and
                // ready; the call also moves State on, so it runs once.
                if (PhotonNetwork.Server == ServerConnection.MasterServer && PhotonNetwork.connectedAndReady)
                {
                    ExecuteRoomJoinOrCreation();
                }

                break;
            case RejoinNewRoomState.JoinOrCreateRoom:
                break;
            case RejoinNewRoomState.WaitingForOtherPlayers:
            {
                // no need to wait for masterclient, because the room needs to be created by all clients
                if (!PhotonNetwork.inRoom)
                {
                    break;
                }
                if (PhotonNetwork.isMasterClient)
                {
                    bool enoughPlayersReady = false;
                    bool countDownReady = false;
                    // Ready checks apply only when every listed player is present; a missing
                    // PLAYER_READY property counts as not ready.
                    if (PhotonNetwork.room.PlayerCount == Room.Players.Length) // selected players
                    {
                        PhotonPlayer[] players = PhotonNetwork.playerList;

                        enoughPlayersReady = true;
                        for (int i = 0; i < players.Length; i++)
                        {
                            if (players[i].CustomProperties.TryGetValue(QuantumRoom.PLAYER_READY, out object valueObj))
                            {
                                enoughPlayersReady &= (bool) valueObj;
                            }
                            else
                            {
                                enoughPlayersReady = false;
                            }
                        }
                    }
                    else if (PhotonNetwork.room.CustomProperties.TryGetValue(QuantumRoom.MATCH_START_TIME, out double startTimeMax))
                    {
                        countDownReady = QuantumRoomHelper.IsBigger(PhotonNetwork.time, startTimeMax);
                    }
                    else // NOTE: failsafe in case master doesn't time run out in time for some strange reason
                    {
                        // Example: a network time of 100 gives a deadline of 115, which the
                        // countdown check above reads on later frames.
                        double startTime = QuantumRoomHelper.AddTime(PhotonNetwork.time, 15);
                        PhotonNetwork.room.SetCustomProperties(new Hashtable {{QuantumRoom.MATCH_START_TIME, startTime}}, null, false);
                    }
                    
                    if (!(enoughPlayersReady || countDownReady))
                    {
                        break;
                    }

                    Hashtable changedProperties = new Hashtable();
                    changedProperties.Add(QuantumRoom.START_GAME, true);
                    PhotonNetwork.room.SetCustomProperties(changedProperties, null, false);

                    Debug.Log("Master: Start Game");
                    State = RejoinNewRoomState.Success;
                    finished = true;
                }
                else
                {
                    // Any START_GAME value counts, because only the key's presence is tested.
                    if (PhotonNetwork.room.CustomProperties.TryGetValue(QuantumRoom.START_GAME, out object value))
                    {
                        Debug.Log("Client: Start Game");
                        State = RejoinNewRoomState.Success;
                        finished = true;
                    }
                }

                break;
            }
            case RejoinNewRoomState.Success:
            case RejoinNewRoomState.Error:
                finished = true;
                break;
            default:
                throw new ArgumentOutOfRangeException($"State: {State}");
        }

        // Unsubscribes on every poll that reports finished, including repeated polls in Success or
        // Error.
        if (finished)
        {
            UnsubscribeToCallbacks();
        }

        return finished;
    }

    private void OnDisconnected()
    {
        Debug.LogWarning($"OnDisconnected during RejoinNewRoom {State}");
        Debug.Log("Connect to the Photon Master Server. Calling: PhotonNetwork.ConnectUsingSettings();");
        // Reconnects to the room's region and returns to LeavingRoom, so Update retries the join
        // once the master server is reached again.
        bool success = PhotonNetwork.ConnectToRegion(Room.Region, QuantumRoom.NETWORK_VERSION);
        if (success)
        {
            State = RejoinNewRoomState.LeavingRoom;
        }
        else
        {
            State = RejoinNewRoomState.Error;
            Debug.Log($"Connect using settings instantly failed in state {PhotonNetwork.connectionState}");
        }
    }

    private void AuthenticationFailed(string message)
    {
        Debug.LogWarning("AuthenticationFailed message " + message);
        ErrorMessageTerm = "Menu/AuthenticationFailed";
        State = RejoinNewRoomState.Error;
    }

    private void OnConnectionFailed(DisconnectCause cause)
    {
        Debug.LogWarning($"OnConnectionFailed cause {cause}");
        ErrorMessageTerm = "Menu/ConnectionFailed";
        ErrorCode = cause.ToString();
        State = RejoinNewRoomState.Error;
    }

    public void ExecuteRoomJoinOrCreation()
    {
        // Example: for Players [A, B, C] with UserID B, expectedUsers is [A, C] and MaxPlayers is
        // 3. Photon applies these options only if this client creates the room; joining an
        // existing room keeps the options its creator set.
        double startTime = QuantumRoomHelper.AddTime(PhotonNetwork.time, 50);
        RoomOptions roomOptions = new RoomOptions
        {
            IsOpen = true,
            IsVisible = false,
            MaxPlayers = (byte) Room.Players.Length,
            CustomRoomProperties = new Hashtable {{QuantumRoom.NEXT_ROOM_KEY, Guid.NewGuid().ToString()}}
        };
        string[] expectedUsers = Room.Players.Except(new[] {QuantumRoom.UserID}).ToArray();
        Debug.Log(
            $"Creating or join room maxPlayers {roomOptions.MaxPlayers} expectedPlayers {string.Join(", ", expectedUsers)} time {PhotonNetwork.time} startTime {startTime}");
        PhotonNetwork.JoinOrCreateRoom(Room.NextRoomID, roomOptions, null, expectedUsers);
        State = RejoinNewRoomState.JoinOrCreateRoom;
    }

    public void OnJoinedRoom()
    {
        State = RejoinNewRoomState.WaitingForOtherPlayers;
        Debug.Log("Waiting for players");
    }

    /// <summary>
    /// Expects the failure code at index 0 and the message at index 1.
    /// </summary>
    public void OnJoinRoomFailed(params object[] codeAndMessage)
    {
        State = RejoinNewRoomState.Error;
        ErrorMessageTerm = "Menu/JoinRoomFailed";
        ErrorCode = codeAndMessage[0].ToString();
        Debug.Log($"Joining Room Failed code: {codeAndMessage[0]} message {codeAndMessage[1]}");
    }

    /// <summary>
    /// The creating client is already in the room, so it waits the same way as a client that
    /// joined.
    /// </summary>
    private void OnCreateRoom()
    {
        State = RejoinNewRoomState.WaitingForOtherPlayers;
        QuantumRoom.DebugRoomStats();
    }

    private void FailedToConnectToPhoton(DisconnectCause cause)
    {
        State = RejoinNewRoomState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        ErrorCode = ((int) cause).ToString();
        Debug.LogError("Couldn't connect to Master Server " + cause);
    }
}
