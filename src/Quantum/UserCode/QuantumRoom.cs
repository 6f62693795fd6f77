/*
 * Runs the online session flow as a per-frame game-state component. The methods that start an
 * action (EnsureConnected, TrySearchRoom, JoinPrivateLobbyInCharacterSelection, TryAssemblingRoom,
 * RegisterNetworkAction) record which action is running in NetworkAction and CurrentNetworkAction.
 * StateUpdate then calls UpdateNetworkStates every frame to poll that action until it finishes,
 * then shows or hides the network messages, changes the main game state and returns NetworkAction
 * to Idle. Photon disconnects, Steam lobby invitations and room queries (player counts, match
 * type, wrap-around network time) are handled in the same class. QuantumRoomHelper holds the
 * shared time and match-type helpers.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Text;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Quantum;
using Quantum.Networking;
using Quantum.Retimed.Util;
using Steam;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = System.Random;

public class QuantumRoom : MonoBehaviour, IState
{
    /// <summary>
    /// Passed to PhotonNetwork.ConnectToRegion as the game version when RejoinNewRoom reconnects.
    /// </summary>
    public const string NETWORK_VERSION = "1.20.1";
    /// <summary>
    /// Room property that RejoinNewRoom sets to a fresh GUID on every room it creates.
    /// </summary>
    public const string NEXT_ROOM_KEY = "nr";
    public const string MATCH_TYPE_KEY = "mt";
    public const string APPENDIX_PLAYER_COUNT_KEY = "lp";
    /// <summary>
    /// Room property read by GetRoomMatchType; the name follows the C0..C9 columns that Photon SQL
    /// lobbies can filter on.
    /// </summary>
    public const string MATCH_TYPE_SQL_KEY = "C0";

    public static readonly TypedLobby DefaultSQLLobby = new TypedLobby
    {
        Name = "Default",
        Type = LobbyType.SqlLobby
    };

    public static readonly TypedLobby DefaultLobby = new TypedLobby
    {
        Name = "Default",
        Type = LobbyType.Default
    };

    public const string MATCH_START_KEY = "ms";
    public const string MATCH_START_TIME = "mst";
    public const string PLAYER_READY = "rd";
    public const string START_GAME = "st";
    public const string EXPECTED_PLAYER_KEY = "ep";

    /// <summary>
    /// RejoinNewRoom leaves this id out of the expected-user list, so it must match the local
    /// client's Photon user id.
    /// </summary>
    public static string UserID = "Local";
    /// <summary>
    /// Lobby id from an invitation; 0 means none is pending. StateUpdate consumes it once the main
    /// menu is active.
    /// </summary>
    public static ulong InvitedLobby = 0;


    /// <summary>
    /// Idle means no action is running. Most start methods refuse to start anything unless it is
    /// Idle, and UpdateNetworkStates is the main place that sets it back to Idle.
    /// </summary>
    public ENetworkAction NetworkAction = ENetworkAction.Idle;

    private INetworkAction CurrentNetworkAction;
    private JoinRoom _joinRoom = new JoinRoom();
    private SearchRoom _searchRoom = new SearchRoom();
    private ConnectToPhoton _connectToPhoton = new ConnectToPhoton();
    private AssembleRoom _assembleRoom = new AssembleRoom();
    /// <summary>
    /// Target state that UpdateNetworkStates switches to after a successful join, assemble or
    /// search.
    /// </summary>
    private EGameState _stateAfterAction;
    /// <summary>
    /// Game state at the time a connect started; the connect is cancelled as soon as the game
    /// leaves this state.
    /// </summary>
    private EGameState _startState;
    /// <summary>
    /// Callback that runs only if an asynchronous connect succeeds; it is not used when the connect
    /// succeeds at once.
    /// </summary>
    private Action _actionAfterAction;
    /// <summary>
    /// Handle of the status message shown while the action runs, used later to hide it.
    /// </summary>
    private int _messageID;

    /// <summary>
    /// Set by the disconnect callback and consumed at the start of the next StateUpdate.
    /// </summary>
    private bool _executeDisconnectResponseNextFrame;

    public int Priority => 50;

    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
    {
        // Active in every state except pause states.
        return !Game.IsPauseState(state);
    }

    public void Init()
    {
        PhotonCallbacks.DisconnectedFromPhoton += OnDisconnected;
    }

    private void OnDisconnected()
    {
        Debug.LogWarning($"Disconnected from Photon while in {NetworkAction}");
        StateData state = Game.Current.MainState;
        // A disconnect only matters while the private lobby is current or somewhere in the
        // navigation stack.
        if (state.NavigationStack.Contains(EGameState.PrivateLobby) ||
            state.State == EGameState.PrivateLobby)
        {
            // waiting until next frame for scoreboard
            if (NetworkAction != ENetworkAction.RejoinNewRoom && NetworkAction != ENetworkAction.ConnectToPhotonAndGoToOnlineMenu && NetworkAction != ENetworkAction.JoinRoom)
            {
                _executeDisconnectResponseNextFrame = true;
            }
        }
    }

    /// <summary>
    /// Clears the flag first so the response runs only once. Cancelling does not set NetworkAction
    /// to Idle; that happens later, when UpdateNetworkStates sees the cancelled action report
    /// finished.
    /// </summary>
    public void ExecuteDisconnectResponse()
    {
        _executeDisconnectResponseNextFrame = false;
        Game.ChangeMainGameState(EGameState.MainMenu);

        if (NetworkAction != ENetworkAction.Idle)
        {
            CurrentNetworkAction.Cancel();
        }

        Game.Current.References.NetworkMessages.ShowEventMessage("Menu/Disconnected");
    }

    public void EnsureConnectedAndGoToOnlineMenu()
    {
        EnsureConnected(GoToOnlineMenu);
    }

    /// <summary>
    /// If a connect is already running, the call is only ignored and this actionAfterAction never
    /// runs. Any other running action logs an error instead. A connect that succeeds or fails at
    /// once is handled here and never enters the ConnectToPhotonAndGoToOnlineMenu mode.
    /// </summary>
    public void EnsureConnected(Action actionAfterAction)
    {
        if (NetworkAction == ENetworkAction.Idle)
        {
            _startState = Game.Current.State;
            _connectToPhoton.Start();
            if (_connectToPhoton.State == ConnectToPhoton.ConnectToPhotonState.Success)
            {
                actionAfterAction.Invoke();
                return;
            }

            if (_connectToPhoton.State == ConnectToPhoton.ConnectToPhotonState.Error)
            {
                Game.Current.References.NetworkMessages.ShowEventMessage(_connectToPhoton);
                return;
            }

            _actionAfterAction = actionAfterAction;
            _messageID = Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/Connecting", "...");
            NetworkAction = ENetworkAction.ConnectToPhotonAndGoToOnlineMenu;
            CurrentNetworkAction =
                _connectToPhoton; // should be irrelevant, because this will be updated next frame but still
            // Polls once right away so the first update does not wait for the next frame.
            UpdateNetworkStates();
        }

        else if (NetworkAction != ENetworkAction.ConnectToPhotonAndGoToOnlineMenu)
        {
            Debug.LogError($"Try to start Connect to Photon while in networkAction {NetworkAction}");
        }
    }

    private void GoToOnlineMenu()
    {
        Game.Current.PlayRoundSettings.LevelMode = Quantum.Retimed.Assets.LevelMode.Default;
        Game.ChangeMainGameState(EGameState.PrivateLobby);
    }

    /// <summary>
    /// There is no Idle check: this replaces whatever action was running, and its status message
    /// handle.
    /// </summary>
    public void JoinPrivateLobbyInCharacterSelection(CloudRegionCode region, string room, bool waitForGameStart = false)
    {
        _joinRoom.Start(region, room, waitForGameStart);
        NetworkAction = ENetworkAction.JoinRoom;
        CurrentNetworkAction = _joinRoom;
        _stateAfterAction = EGameState.CharacterSelection;
        _messageID = Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/Joining", "...");
    }

    /// <summary>
    /// Does nothing unless the local client owns the lobby, has at least one player and passes a
    /// match type with a bit inside All. The invited list is null for a solo player. Otherwise it
    /// holds every remote player and every appendix player, and appendix entries get "/index",
    /// where index is the position in the filtered list. Example: [local owner, local appendix U,
    /// remote R] gives appendices = 1 and invited = ["U/0", "R"].
    /// </summary>
    public void TrySearchRoom(EMatchType matchType)
    {
        PrivateLobby privateLobby = Game.Current.References.PrivateLobby;
        var players = privateLobby.Players;

        if (privateLobby.LobbyOwner())
        {
            if (players.Count > 0)
            {
                if (matchType.MatchTypeValid())
                {
                    int appendices = players.Count(p => p.IsLocal && p.IsAppendix);
                    string[] invited = players.Count == 1
                        ? null
                        : players.Where(player => !player.IsLocal || player.IsAppendix)
                            .Select((player, index) =>
                                player.IsAppendix ? $"{player.UserID}/{index}" : player.UserID.ToString()).ToArray();
                    _searchRoom.Start(matchType, appendices, invited);
                    NetworkAction = ENetworkAction.SearchRoom;
                    CurrentNetworkAction = _searchRoom;
                    _stateAfterAction = EGameState.CharacterSelection;
                    _messageID = Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/Searching", "...");
                }
            }
        }
    }

    /// <summary>
    /// Only requests the cancel. The search stays in SearchRoom, reporting IsRoomSearchCanceling,
    /// until its Update finishes and UpdateNetworkStates sets Idle.
    /// </summary>
    public bool TryStopRoomSearch()
    {
        if (NetworkAction == ENetworkAction.SearchRoom)
        {
            _searchRoom.Cancel();
            return true;
        }

        return false;
    }

    //Legacy
    public void StopRoomSearch()
    {
        TryStopRoomSearch();
    }

    /// <summary>
    /// Starts a search when Idle and cancels it while searching; any other running action is only
    /// logged.
    /// </summary>
    public void TryToggleRoomSearch(EMatchType matchType)
    {
        if (NetworkAction == ENetworkAction.Idle)
        {
            TrySearchRoom(matchType);
        }
        else if (NetworkAction == ENetworkAction.SearchRoom)
        {
            StopRoomSearch();
        }
        else
        {
            Debug.LogError($"Called toggleRoomSearch but not in idle or search room");
        }
    }

    /// <summary>
    /// True for a search that is running but not cancelling; IsRoomSearchCanceling covers the other
    /// part of the SearchRoom state.
    /// </summary>
    public bool IsRoomSearching()
    {
        return NetworkAction == ENetworkAction.SearchRoom && _searchRoom.State != SearchRoom.SearchRoomState.Canceling;
    }

    public bool IsRoomSearchCanceling()
    {
        return NetworkAction == ENetworkAction.SearchRoom && _searchRoom.State == SearchRoom.SearchRoomState.Canceling;
    }

    public bool IsAssemblingRoom()
    {
        return NetworkAction == ENetworkAction.AssembleRoom &&
               _assembleRoom.State != AssembleRoom.AssembleRoomState.Canceling;
    }

    public bool IsAssembleRoomCanceling()
    {
        return NetworkAction == ENetworkAction.AssembleRoom &&
               _assembleRoom.State == AssembleRoom.AssembleRoomState.Canceling;
    }

    /// <summary>
    /// Runs only for the remote owner of the community event lobby. Like the join, it has no Idle
    /// check.
    /// </summary>
    public void TryAssemblingRoom(int targetPlayerCount, Func<string[]> onRequestInitialPlayers,
        Func<string> onRequestAdditionalPlayer)
    {
        CommunityEvent communityEvent = Game.Current.References.CommunityEvent;
        if (communityEvent.RemoteLobbyOwner())
        {
            _assembleRoom.Start(targetPlayerCount, onRequestInitialPlayers, onRequestAdditionalPlayer);
            NetworkAction = ENetworkAction.AssembleRoom;
            CurrentNetworkAction = _assembleRoom;
            _stateAfterAction = EGameState.CharacterSelection;
            _messageID = Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/Searching", "...");
        }
    }

    // returns true if registered successfully
    public bool RegisterNetworkAction(INetworkAction networkAction, ENetworkAction actionType)
    {
        if (NetworkAction == ENetworkAction.Idle)
        {
            CurrentNetworkAction = networkAction;
            NetworkAction = actionType;
            return true;
        }

        Debug.LogError($"Can't start {actionType} while NetworkAction is {NetworkAction}");
        return false;
    }


    public void StateEnter(EGameState previousState, EGameState currentState)
    {
    }

    public void StateUpdate(UIInput uiInput)
    {
        if (_executeDisconnectResponseNextFrame)
        {
            ExecuteDisconnectResponse();
        }

        // special invitation handling in MainMenu, because MainMenu is only active after Steam 
        if (InvitedLobby != 0 && Game.Current.MainState.State != EGameState.MainMenu)
        {
            Game.ChangeMainGameState(EGameState.MainMenu);
        }
        else if (InvitedLobby != 0)
        {
            // The id is copied to a local because the static field is cleared right after, before
            // the deferred callback runs.
            ulong invitedLobby = InvitedLobby;
            Game.Current.References.QuantumRoom.EnsureConnected(() =>
                Game.Current.References.PrivateLobby.JoinRemoteLobby(invitedLobby));

            InvitedLobby = 0;
        }

        UpdateNetworkStates();
    }

    public void UpdateNetworkStates()
    {
        switch (NetworkAction)
        {
            case ENetworkAction.ConnectToPhotonAndGoToOnlineMenu:

                // Leaving the start state (for example by navigating back) cancels the connect;
                // the cancelled connect then finishes through the same Update check below.
                if (Game.Current.State != _startState)
                {
                    _connectToPhoton.Cancel();
                }

                if (_connectToPhoton.Update())
                {
                    Game.Current.References.NetworkMessages.HideStatusMessage(_messageID);
                    if (_connectToPhoton.State == ConnectToPhoton.ConnectToPhotonState.Error)
                    {
                        Game.Current.References.NetworkMessages.ShowEventMessage(_connectToPhoton);
                    }
                    else if (_connectToPhoton.State == ConnectToPhoton.ConnectToPhotonState.Success)
                    {
                        _actionAfterAction.Invoke();
                    }

                    NetworkAction = ENetworkAction.Idle;
                }

                break;
            case ENetworkAction.JoinRoom:
            case ENetworkAction.AssembleRoom:
                if (CurrentNetworkAction.Update())
                {
                    if (CurrentNetworkAction.HasFinishedWithError)
                    {
                        Game.Current.References.NetworkMessages.ShowEventMessage(CurrentNetworkAction);
                    }
                    else
                    {
                        if (_stateAfterAction != EGameState.None)
                        {
                            // When the game is already in the target state, it navigates back
                            // first so ChangeMainGameState does not change to the state that is
                            // already current.
                            if (Game.Current.MainState.State == _stateAfterAction)
                            {
                                Game.Current.NavigateBack();
                            }

                            Game.ChangeMainGameState(_stateAfterAction);
                        }

                        Game.Current.References.NetworkMessages.HideStatusMessage(_messageID);
                    }

                    NetworkAction = ENetworkAction.Idle;
                }

                break;
            case ENetworkAction.SearchRoom:
                if (_searchRoom.Update())
                {
                    // Set before the result is handled: the invalid-type branch restarts the
                    // search through TrySearchRoom, which sets SearchRoom. Setting Idle after that
                    // would stop the new search.
                    NetworkAction = ENetworkAction.Idle;

                    if (_searchRoom.State == SearchRoom.SearchRoomState.Error)
                    {
                        Game.Current.References.NetworkMessages.ShowEventMessage(_searchRoom);
                    }
                    else if (_searchRoom.State == SearchRoom.SearchRoomState.Canceled)
                    {
                        Game.Current.References.NetworkMessages.HideStatusMessage(_messageID);
                    }
                    else //Success
                    {
                        Game.Current.References.NetworkMessages.HideStatusMessage(_messageID);
                        EMatchType matchType = GetRoomMatchType();

                        // Only Duel and FreeForAll rooms start a match; any other room type logs
                        // an error and searches again with the user's match type setting.
                        if (matchType == EMatchType.Duel || matchType == EMatchType.FreeForAll)
                        {
                            StateData state = Game.Current.MainState;
                            if (state.HasState(EGameState.QuickPlay))
                            {
                                Game.Current.NavigateBack(state, EGameState.QuickPlay);
                            }

                            Debug.Log($"Start with roomtype {matchType}");
                            Quantum.Retimed.Assets.RoundSettings runner = new Quantum.Retimed.Assets.RoundSettings {OnlineMatchmaking = true};
                            if (matchType == EMatchType.Duel)
                            {
                                runner.RoundMode = Quantum.Retimed.Assets.RoundMode.BestOf;
                                // Duel is best of with 2 target round wins under tournament rules;
                                // FreeForAll only sets the round mode.
                                runner.BOxTargetRoundWins = 2;
                                runner.TournamentRules = true;
                            }
                            else if (matchType == EMatchType.FreeForAll)
                            {
                                runner.RoundMode = Quantum.Retimed.Assets.RoundMode.FreeForAll;
                            }

                            Game.Current.PlayRoundSettings = runner;

                            Game.ChangeMainGameState(EGameState.CharacterSelection);
                            Game.Current.References.NetworkMessages.HideStatusMessage(_messageID);
                        }
                        else
                        {
                            Debug.LogError($"Invalid roomtype {matchType}");
                            TrySearchRoom(UserSettings.MatchType);
                        }
                    }
                }
                else if (_searchRoom.State == SearchRoom.SearchRoomState.Joined ||
                         _searchRoom.State == SearchRoom.SearchRoomState.Created)
                {
                    {
                        Room phRoom = PhotonNetwork.room;
                        phRoom.CustomProperties.TryGetValue(MATCH_START_KEY, out bool matchStarted);
                        if (matchStarted)
                        {
                            if (phRoom.CustomProperties.TryGetValue(MATCH_START_TIME, out double matchMaxTime))
                            {
                                // SubtractTime handles the wrap of network time. Example: a start
                                // time of 20 and a current time of 4294960 give 20 - 4294960 +
                                // 4294967.295 = 27.295 seconds left.
                                if (QuantumRoomHelper.SubtractTime(matchMaxTime, PhotonNetwork.time) > 5)
                                {
                                    _messageID =
                                        Game.Current.References.NetworkMessages.ShowStatusMessage(
                                            "Menu/LookingForAdditionalPlayers", "...");
                                }
                                else
                                {
                                    _messageID =
                                        Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/MatchStarts",
                                            "", false);
                                }
                            }
                        }
                        else
                        {
                            _messageID = Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/Searching",
                                "...");
                        }
                    }
                }

                break;
            case ENetworkAction.CreateRoom:
            case ENetworkAction.RejoinNewRoom:
                if (CurrentNetworkAction.HasFinished)
                {
                    NetworkAction = ENetworkAction.Idle;
                }

                break;
            case ENetworkAction.Idle:
                break;
            default:
                // Any value of ENetworkAction not listed above throws here.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Refuses while an action is running, so a search or connect must be cancelled and finished
    /// first.
    /// </summary>
    public bool Leave()
    {
        if (NetworkAction == ENetworkAction.Idle)
        {
            Game.ChangeMainGameState(EGameState.MainMenu);
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom(false);
            }

            return true;
        }

        Debug.LogWarning("Trying to leave while not idle");
        return false;
    }

    /// <summary>
    /// Counts connected clients only; expected users who have not joined yet are left out.
    /// </summary>
    public static int GetTotalDeviceCount()
    {
        if (!PhotonNetwork.inRoom)
        {
            return 0;
        }

        return PhotonNetwork.room.PlayerCount;
    }

    /// <summary>
    /// Counts connected clients plus expected users who have not joined yet. Example: 2 clients
    /// present, ExpectedUsers [A, B, C] and A already present gives 2 + 2 = 4. Returns 0 outside a
    /// room.
    /// </summary>
    public static int GetTotalPlayerCount()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonPlayer[] players = PhotonNetwork.playerList;
            string[] expectedPlayers = PhotonNetwork.room.ExpectedUsers;
            int expectedCount = 0;
            if (expectedPlayers != null)
            {
                for (int i = 0; i < expectedPlayers.Length; i++)
                {
                    bool player = false;
                    for (int j = 0; j < players.Length; j++)
                    {
                        if (players[j].UserId == expectedPlayers[i])
                        {
                            player = true;
                        }
                    }

                    if (!player)
                    {
                        expectedCount++;
                    }
                }
            }

            return PhotonNetwork.room.PlayerCount + expectedCount;
        }

        return 0;
    }

    /// <summary>
    /// The caller must be in a room, since PhotonNetwork.room is read without a check. A missing or
    /// unreadable property falls back to All.
    /// </summary>
    public static EMatchType GetRoomMatchType()
    {
        if (TryGetMatchType(PhotonNetwork.room.CustomProperties, MATCH_TYPE_SQL_KEY, out EMatchType res))
        {
            return res;
        }

        return EMatchType.All;
    }

    public static EMatchType GetPlayerMatchType(PhotonPlayer player)
    {
        if (TryGetMatchType(player.CustomProperties, MATCH_TYPE_KEY, out EMatchType res))
        {
            return res;
        }

        return EMatchType.All;
    }

    /// <summary>
    /// Because of a bug in Photon SQL queries, we need to account for whether the value's been stored as an `Int` or a `Byte`
    /// </summary>
    public static bool TryGetMatchType(ExitGames.Client.Photon.Hashtable table, string key, out EMatchType result)
    {
        result = EMatchType.None;
        if (table.TryGetValue(key, out object value))
        {
            int val;
            switch (value)
            {
                case int intVal:
                    val = intVal;
                    result = (EMatchType) (val & (int) EMatchType.All);
                    return true;
                case byte byteVal:
                    val = byteVal;
                    result = (EMatchType) (val & (int) EMatchType.All);
                    return true;
                case string strVal when int.TryParse(strVal, out val):
                    result = (EMatchType) (val & (int) EMatchType.All);
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the count that includes expected users. Example: a FreeForAll room needs 3, so 2
    /// clients and no expected users return true.
    /// </summary>
    public static bool ToFewPlayerInRoom()
    {
        if (PhotonNetwork.inRoom)
        {
            int playerCount = GetTotalPlayerCount();
            EMatchType matchType = GetRoomMatchType();
            if (playerCount < matchType.MinPlayerCount())
            {
                return true;
            }
        }

        return false;
    }

    public static void DebugRoomStats()
    {
        if (PhotonNetwork.inRoom)
        {
            StringBuilder sb = new StringBuilder();
            PhotonPlayer[] players = PhotonNetwork.playerList;
            int totalPlayerCount = GetTotalPlayerCount();
            sb.Append($"RoomStats: clientCount: {players.Length} totalPlayerCount: {totalPlayerCount}");
            for (int i = 0; i < players.Length; i++)
            {
                PhotonPlayer player = players[i];
                sb.AppendLine();
                sb.Append("nickName: " + player.NickName + ", ID: " + player.UserId);
                sb.Append(player.CustomProperties.ToDebugString());
            }

            Debug.Log(sb.ToString());
        }
    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
    }
}

/// <summary>
/// Extension helpers for network time that wraps around at MAX_TIME, for typed reads of Photon
/// hashtables, and for player limits per match type.
/// </summary>
public static class QuantumRoomHelper
{
    /// <summary>
    /// Wrap point for network time values; AddTime and SubtractTime keep their results within
    /// 0..MAX_TIME.
    /// </summary>
    public const double MAX_TIME = 4294967.295;
    public const double HALF_MAX_TIME = 2147483.6475;

    /// <summary>
    /// Example: 4294960 + 50 = 4295010, which exceeds MAX_TIME and becomes 42.705. Only one wrap is
    /// removed, so an addition larger than MAX_TIME can still exceed it.
    /// </summary>
    public static double AddTime(this double baseTime, double addition)
    {
        double added = baseTime + addition;
        if (added > MAX_TIME)
        {
            added -= MAX_TIME;
        }

        return added;
    }

    /// <summary>
    /// Returns how far baseTime lies after subtraction, treating a negative result as a wrap.
    /// Example: 10 - 4294960 becomes 17.295.
    /// </summary>
    public static double SubtractTime(this double baseTime, double subtraction)
    {
        double subtr = baseTime - subtraction;
        if (subtr < 0)
        {
            subtr += MAX_TIME;
        }

        return subtr;
    }

    /// <summary>
    /// Returns true when baseTime is at or after comparable. A gap larger than half the range is
    /// read as a wrap. Example: baseTime 10 and comparable 4294960 differ by more than
    /// HALF_MAX_TIME, so 10 counts as later and the result is true.
    /// </summary>
    public static bool IsBigger(this double baseTime, double comparable)
    {
        if (Math.Abs(baseTime - comparable) > HALF_MAX_TIME)
        {
            return baseTime < comparable;
        }

        return !(baseTime < comparable);
    }

    /// <summary>
    /// Uses a type test and never converts: a boxed int asked for as double gives false and
    /// default. A missing key gives the same.
    /// </summary>
    public static bool TryGetValue<T>(this ExitGames.Client.Photon.Hashtable table, string key, out T value)
    {
        if (table.TryGetValue(key, out object content))
        {
            if (content is T castContent)
            {
                value = castContent;
                return true;
            }
        }

        value = default(T);
        return false;
    }

    public static bool MatchTypeValid(this EMatchType matchType)
    {
        return (matchType & EMatchType.All) != 0;
    }

    /// <summary>
    /// Any FreeForAll bit allows 4 players, otherwise 2. A value with both bits set gets a maximum
    /// of 4 and a minimum of 2.
    /// </summary>
    public static int MaxPlayerCount(this EMatchType matchType)
    {
        if ((matchType & EMatchType.FreeForAll) != 0)
        {
            return 4;
        }

        return 2;
    }

    /// <summary>
    /// Any Duel bit makes the minimum 2; every other value, including None, needs 3.
    /// </summary>
    public static int MinPlayerCount(this EMatchType matchType)
    {
        if ((matchType & EMatchType.Duel) != 0)
        {
            return 2;
        }

        return 3;
    }

    /// <summary>
    /// 2 players map to Duel, 3 or 4 to FreeForAll, and any other count to None.
    /// </summary>
    public static EMatchType GetValidMatchType(int playerCount)
    {
        switch (playerCount)
        {
            case 2:
                return EMatchType.Duel;
            case 3:
            case 4:
                return EMatchType.FreeForAll;
        }

        return EMatchType.None;
    }
}
