/*
 * Drives Photon matchmaking and then starts the online game. SearchRoom.Start records the wanted
 * match type, extra player count and expected users as player properties. It then connects, leaves
 * the current room, or searches at once. Photon callbacks move State forward: reaching the master
 * server runs the search, a failed random join creates a room, and joining or creating marks
 * success. While the client is in a room, Update is polled. The master client uses CheckForStart
 * to publish a start flag and start time in room properties, and closes the room shortly before
 * that time. Update returns true once that time passes or on cancel or error, and then drops the
 * callbacks. QuantumMultiplayer, active in the online lobby, waits for a room start property and
 * then builds the game world.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Quantum.Networking;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;
using UnityEngine;

public class SearchRoom : INetworkAction
{
    /// <summary>
    /// HasFinished treats Joined, Created, Error and Canceled as end points; of these, only Error
    /// and Canceled make Update return true without a match start.
    /// </summary>
    public enum SearchRoomState
    {
        LeavingRoom,
        Joining,
        Joined,
        Creating,
        Created,
        Canceling,
        Canceled,
        Error
    }

    public SearchRoomState State;
    public EMatchType TargetMatchType;
    private int _appendixPlayerCount;
    private string[] _expectedUser;
    /// <summary>
    /// Unscaled time after which a room holding only this player is left to search again.
    /// </summary>
    private float _nextSearch;
    /// <summary>
    /// Seconds until start once the room is full; the next constant is used when only the minimum
    /// is reached.
    /// </summary>
    public const float FinalCountDown = 4f;
    public const float SearchingForMorePlayerCountdown = 20f;
    private bool _subscribedToCallbacks;

    public bool HasFinishedWithError => State == SearchRoomState.Error;
    public bool HasFinishedSuccessfully => State == SearchRoomState.Joined || State == SearchRoomState.Created;
    public bool HasFinished => State == SearchRoomState.Created || State == SearchRoomState.Joined ||
                               State == SearchRoomState.Error || State == SearchRoomState.Canceled;

    /// <summary>
    /// Update returns true on its next call because of the Canceled state, and unsubscribes the
    /// callbacks.
    /// </summary>
    public void Cancel()
    {
        PhotonNetwork.LeaveRoom();
        State = SearchRoomState.Canceled;
    }

    public void Start(EMatchType eMatchType, int appendixPlayerCount, string[] expectedUser)
    {
        SubscribeToCallbacks();
        TargetMatchType = eMatchType;
        _expectedUser = expectedUser;
        _appendixPlayerCount = appendixPlayerCount;
        // The integer overload of Random.Range excludes the maximum, so the first re-search waits
        // 20 to 39 seconds.
        _nextSearch = Time.unscaledTime + UnityEngine.Random.Range(20, 40);
        State = SearchRoomState.LeavingRoom;

        // Clears errors left from an earlier search.
        ErrorCode = null;
        ErrorMessageTerm = null;
        
        // The match type is stored as its integer as a string. The expected users are stored as
        // the array, which OnOtherPlayerLeft later reads back as string[].
        var table = new Hashtable {{QuantumRoom.MATCH_TYPE_KEY, ((int) TargetMatchType).ToString()}, 
            {QuantumRoom.APPENDIX_PLAYER_COUNT_KEY, _appendixPlayerCount.ToString()},
            {QuantumRoom.EXPECTED_PLAYER_KEY, _expectedUser}
        };
        PhotonNetwork.SetPlayerCustomProperties(table);

        // When not connected, the ConnectedToMaster callback runs the search once the connection
        // is up. When in a room, leaving returns the client to the master server, and the same
        // callback follows.
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings(QuantumRoom.NETWORK_VERSION);
        }
        else if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        else
        {
            PerformeSearchRoom();
        }
    }

    public string ErrorMessageTerm
    {
        get;
        set;
    }

    public string ErrorCode
    {
        get;
        set;
    }

    /// <summary>
    /// Subscribing again adds each handler a second time; the handlers are removed only when Update
    /// returns true.
    /// </summary>
    public void SubscribeToCallbacks()
    {
        PhotonCallbacks.ConnectedToMaster += PerformeSearchRoom;
        PhotonCallbacks.FailedToConnectToPhoton += FailedToConnectToPhoton;
        PhotonCallbacks.PhotonRandomJoinFailed += OnRandomJoinFailed;
        PhotonCallbacks.JoinedRoom += OnJoinedRoom;
        PhotonCallbacks.CreateRoom += OnCreateRoom;
        PhotonCallbacks.PhotonCreateRoomFailed += OnCreateRoomFailed;
        PhotonCallbacks.PhotonPlayerConnected += OnOtherPlayerJoined;
        PhotonCallbacks.PhotonPlayerDisconnected += OnOtherPlayerLeft;
        _subscribedToCallbacks = true;
    }

    public void UnsubscribeToCallbacks()
    {
        PhotonCallbacks.ConnectedToMaster -= PerformeSearchRoom;
        PhotonCallbacks.FailedToConnectToPhoton -= FailedToConnectToPhoton;
        PhotonCallbacks.PhotonRandomJoinFailed -= OnRandomJoinFailed;
        PhotonCallbacks.JoinedRoom -= OnJoinedRoom;
        PhotonCallbacks.CreateRoom -= OnCreateRoom;
        PhotonCallbacks.PhotonCreateRoomFailed -= OnCreateRoomFailed;
        PhotonCallbacks.PhotonPlayerConnected -= OnOtherPlayerJoined;
        PhotonCallbacks.PhotonPlayerDisconnected -= OnOtherPlayerLeft;
        _subscribedToCallbacks = false;
    }

    /// <summary>
    /// Polled every frame; returns true when matchmaking is over, either because the match start
    /// time has passed or because of cancel or error. Every path ends in the LeavingRoom case,
    /// which unsubscribes only when ending.
    /// </summary>
    public bool Update()
    {
        bool end = false;
        switch (State)
        {
            case SearchRoomState.Joined:
            case SearchRoomState.Created:
            {
                // If the client dropped out of the room, it returns false without changing State.
                if (!PhotonNetwork.inRoom) goto case SearchRoomState.LeavingRoom;

                var currentRoom = PhotonNetwork.room;

                bool matchStart;
                // A missing key leaves matchStart false.
                currentRoom.CustomProperties.TryGetValue(QuantumRoom.MATCH_START_KEY, out matchStart);

                if (matchStart)
                {
                    if (currentRoom.CustomProperties.TryGetValue(QuantumRoom.MATCH_START_TIME, out double targetTime))
                    {
                        var remainingCount = targetTime.SubtractTime(PhotonNetwork.time);
                        // Once less than 5 remain before the start time, the master client hides
                        // and closes the room so no one else joins. It also fixes the match type
                        // from the final player count.
                        if (PhotonNetwork.isMasterClient && remainingCount < 5 && currentRoom.IsOpen)
                        {
                            Debug.Log("set room match type");
                            currentRoom.IsVisible = false;
                            currentRoom.IsOpen = false;
                            SetRoomMatchType(QuantumRoomHelper.GetValidMatchType(QuantumRoom.GetTotalPlayerCount()));
                        }

                        // A start flag with no start time ends at once.
                        if (PhotonNetwork.time.IsBigger(targetTime))
                            end = true;
                    }
                    else
                        end = true;

                    goto case SearchRoomState.LeavingRoom;
                }

                CheckForStart();
                // Read again because CheckForStart may just have written the start flag.
                currentRoom.CustomProperties.TryGetValue(QuantumRoom.MATCH_START_KEY, out matchStart);
                if (matchStart) goto case SearchRoomState.LeavingRoom;

                EMatchType matchType = QuantumRoom.GetRoomMatchType();
                // Max players follows the room's current match type on every poll, since joins and
                // leaves can change it.
                PhotonNetwork.room.MaxPlayers = QuantumRoomHelper.MaxPlayerCount(matchType);
                currentRoom.IsVisible = true;

                // If still alone when the timer runs out, the client leaves to search again; the
                // next wait is 40 to 59 seconds.
                if (PhotonNetwork.room.PlayerCount == 1 && _nextSearch < Time.unscaledTime)
                {
                    _nextSearch = Time.unscaledTime + UnityEngine.Random.Range(40, 60);
                    State = SearchRoomState.LeavingRoom;
                    PhotonNetwork.LeaveRoom();
                    Debug.Log("Start new search, leaving room");
                }
                goto case SearchRoomState.LeavingRoom;
            }
            case SearchRoomState.Canceled:
            case SearchRoomState.Error:
                end = true;
                goto case SearchRoomState.LeavingRoom;
            case SearchRoomState.LeavingRoom:
            case SearchRoomState.Joining:
            case SearchRoomState.Creating:
            case SearchRoomState.Canceling:
                if (end)
                    UnsubscribeToCallbacks();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return end;
    }

    public void PerformeSearchRoom()
    {
        State = SearchRoomState.Joining;
        // Bitwise filter: a room matches when its stored type shares any bit with the target. For
        // example, a room value of 2 matches a target of 6 (2 & 6 = 2) but not a target of 1.
        var expr = $"({QuantumRoom.MATCH_TYPE_SQL_KEY} & {(int) TargetMatchType}) != 0";
        PhotonNetwork.JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, QuantumRoom.DefaultSQLLobby, expr,
            _expectedUser);
    }

    /// <summary>
    /// No joinable room matched the filter, so this client creates one. Its match type is listed in
    /// the lobby properties so the SQL filter of other searchers can see it. NEXT_ROOM_KEY gets a
    /// fresh GUID for each created room.
    /// </summary>
    public void OnRandomJoinFailed(object[] args)
    {
        State = SearchRoomState.Creating;
        var aimedMaxPlayer = QuantumRoomHelper.MaxPlayerCount(TargetMatchType);
        var table = CreateHashtable(QuantumRoom.MATCH_TYPE_SQL_KEY, TargetMatchType);
        table.Add(QuantumRoom.NEXT_ROOM_KEY, Guid.NewGuid().ToString());
        var roomOptions = new RoomOptions
        {
            IsVisible = true,
            IsOpen = true,
            PublishUserId = true,
            MaxPlayers = (byte) aimedMaxPlayer,
            CustomRoomProperties = table,
            CustomRoomPropertiesForLobby = new[] {QuantumRoom.MATCH_TYPE_SQL_KEY}
        };
        PhotonNetwork.CreateRoom(null, roomOptions,
            QuantumRoom.DefaultSQLLobby, _expectedUser);
    }

    private void OnCreateRoomFailed(object[] obj)
    {
        State = SearchRoomState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        Debug.LogError("Creating room failed " + String.Join(",", obj));
    }


    private void OnCreateRoom()
    {
        State = SearchRoomState.Created;
        Debug.Log("On Room Created properties: " + PhotonNetwork.room.CustomProperties.ToDebugString());
    }

    public void OnJoinedRoom()
    {
        State = SearchRoomState.Joined;
        CheckForStart();
        Debug.Log("On Joined Room properties: " + PhotonNetwork.room.CustomProperties.ToDebugString());
        QuantumRoom.DebugRoomStats();
    }

    public void FailedToConnectToPhoton(DisconnectCause cause)
    {
        State = SearchRoomState.Error;
        ErrorMessageTerm = "Menu/ConnectionFailed";
        ErrorCode = ((int) cause).ToString();
        Debug.LogError($"Couldn't connect to Master Server {cause}");
    }

    /// <summary>
    /// The master narrows the room to a joiner's Duel or FreeForAll type, then re-evaluates the
    /// start.
    /// </summary>
    private static void OnOtherPlayerJoined(PhotonPlayer player)
    {
        QuantumRoom.DebugRoomStats();
        Debug.Log("OtherPlayer Joined ID: " + player.UserId);

        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("Player properties " + player.CustomProperties.ToDebugString());
            var pMatchType = QuantumRoom.GetPlayerMatchType(player);
            if (pMatchType == EMatchType.Duel || pMatchType == EMatchType.FreeForAll)
            {
                SetRoomMatchType(pMatchType);
            }
        }
        CheckForStart();
    }

    private void OnOtherPlayerLeft(PhotonPlayer otherPlayer)
    {
        Debug.Log($"Player {otherPlayer.NickName}, {otherPlayer.UserId}  left");
        var players = PhotonNetwork.playerList;
        var roomType = true;

        if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            // The master releases the slots that the leaving player had reserved for their
            // expected users. It does so by rewriting the room's ExpectedUsers without those
            // entries.
            if (otherPlayer.CustomProperties.TryGetValue(QuantumRoom.EXPECTED_PLAYER_KEY, out string[] expectedPlayers))
            {
                var currentExpected = PhotonNetwork.room.ExpectedUsers;
                var updateExpectedPlayers = currentExpected.RemoveAll(c => expectedPlayers.Contains(c)).ToArray();
                Debug.Log("try to updated expected user old: "+currentExpected.ToDebugString()+" new: "+updateExpectedPlayers.ToDebugString());
                PhotonNetwork.room.SetExpectedUsers(updateExpectedPlayers);
            }
        }
        // roomType stays true only if every remaining player wants All, including when none
        // remain; the room is then widened back to All.
        for (int i = 0; i < players.Length; i++)
        {
            var type = QuantumRoom.GetPlayerMatchType(players[i]);
            roomType &= type == EMatchType.All;
        }

        if (roomType)
        {
            SetRoomMatchType(EMatchType.All);
        }
        CheckForStart();
    }

    /// <summary>
    /// Writes the type under the SQL key as an integer string, matching the search filter, and
    /// resizes the room to that type's maximum.
    /// </summary>
    public static void SetRoomMatchType(EMatchType matchType)
    {
        var table = CreateHashtable(QuantumRoom.MATCH_TYPE_SQL_KEY, matchType);
        PhotonNetwork.room.SetCustomProperties(table);
        PhotonNetwork.room.MaxPlayers = QuantumRoomHelper.MaxPlayerCount(matchType);
    }

    /// <summary>
    /// Master only. With enough players on more than one device, it sets a start time 4 s ahead if
    /// the room is full, else 20 s ahead. The start time only ever moves earlier. For example, if a
    /// target of t+20 is set at t and the room fills at t+10, the new target t+14 replaces it; a
    /// later join never pushes the time back. If the count falls below the minimum, the start flag
    /// is cleared.
    /// </summary>
    public static void CheckForStart()
    {
        if (PhotonNetwork.isMasterClient)
        {
            var currentRoom = PhotonNetwork.room;
            var playerCount = QuantumRoom.GetTotalPlayerCount();
            var deviceCount = QuantumRoom.GetTotalDeviceCount();

            var roomMatchType = QuantumRoom.GetRoomMatchType();

            currentRoom.CustomProperties.TryGetValue(QuantumRoom.MATCH_START_KEY, out bool matchStart);
            currentRoom.CustomProperties.TryGetValue(QuantumRoom.MATCH_START_TIME, out double startTargetTime);

            if (playerCount > 2) // set to free for all if there are more than 2
            {
                SetRoomMatchType(EMatchType.FreeForAll);
                roomMatchType = EMatchType.FreeForAll;
            }

            var maxPlayer = QuantumRoomHelper.MaxPlayerCount(roomMatchType);
            var minPlayers = QuantumRoomHelper.MinPlayerCount(roomMatchType);
            // deviceCount > 1 requires players on at least two devices, however many players one
            // device holds.
            if (playerCount >= minPlayers && deviceCount > 1)
            {
                float time;
                if (playerCount == maxPlayer)
                {
                    time = FinalCountDown;
                }
                else
                {
                    time = SearchingForMorePlayerCountdown;
                }

                var newTargetTime = PhotonNetwork.time.AddTime(time);

                if (!matchStart || startTargetTime.IsBigger(newTargetTime))
                {
                    currentRoom.SetCustomProperties(new Hashtable
                    {
                        {QuantumRoom.MATCH_START_KEY, true},
                        {QuantumRoom.MATCH_START_TIME, newTargetTime}
                    });
                }
            }
            else if (matchStart)
            {
                currentRoom.SetCustomProperties(new Hashtable
                {
                    {QuantumRoom.MATCH_START_KEY, false}
                });
            }
        }
    }

    public static Hashtable CreateHashtable(string key, EMatchType matchType)
    {
        return new Hashtable {{key, ((int) matchType).ToString()}};
    }
}

/// <summary>
/// Game state for the online lobby. It shows Roots while the client waits. Once the room's
/// START_GAME property is true, it builds a QuantumWorld in stage mode on a fixed map, hides Roots
/// and updates the world every frame.
/// </summary>
public class QuantumMultiplayer : MonoBehaviour, IState
{
    public LevelReferences LevelReferences;

    public GameObject[] Roots;

    /// <summary>
    /// Stays null until the room signals start; StateUpdate polls the room only while this is null.
    /// </summary>
    private QuantumWorld World;

    private bool _started;

    public int Priority => 50;

    public void Init()
    {
        EnableRoots(false);
    }

    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
    {
        return state == EGameState.OnlineLobby;
    }

    public void StateEnter(EGameState previousState, EGameState currentState)
    {
        EnableRoots(true);
    }

    public void StateUpdate(UIInput uiInput)
    {
        if (World == null)
        {
            if (PhotonNetwork.room != null)
            {
                CheckForGameStart();
            }
        }
        else
        {
            World.Update(1f);
        }
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
        if (World != null)
        {
            World.Destroy();
            World = null;
        }

        // Reset so that entering the lobby again can start a new game.
        _started = false;
    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {
    }

    private void EnableRoots(bool enable)
    {
        for (var i = 0; i < Roots.Length; i++)
        {
            Roots[i].SetActive(enable);
        }
    }

    private void CheckForGameStart()
    {
        if (_started) return;

        // A missing or non-bool property counts as not started.
        if (TryGetRoomProperty<bool>(QuantumRoom.START_GAME, out var start))
        {
            if (start)
            {
                var roundSettings = new RoundSettings()
                {
                    LevelMode = LevelMode.Stage
                };

                var map = new Quantum.MapLink
                {
                    Guid = "44dafec9-c2b9-4754-9d08-15052725e115"

                };
                World = new QuantumWorld(roundSettings, LevelReferences, map, Game.Current.References.Camera, null, null);
                _started = true;
                EnableRoots(false);
            }
        }
    }

    /// <summary>
    /// Returns false with default(T) when the key is missing or its value is not of type T.
    /// </summary>
    bool TryGetRoomProperty<T>(string key, out T value)
    {
        if (PhotonNetwork.room.CustomProperties.TryGetValue(key, out var v) && v is T castedV)
        {
            value = castedV;
            return true;
        }

        value = default(T);
        return false;
    }
}
