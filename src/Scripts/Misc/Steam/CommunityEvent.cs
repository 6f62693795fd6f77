/*
 * Manages a Steam matchmaking lobby for a community event, in which a host picks up to four lobby
 * members to play while the others wait. Creating or joining starts with a lobby list request
 * filtered by name; the callbacks registered in Init store the lobby id in CurrentLobby, and every
 * later call and callback acts on that id. The host keeps the selection in SelectedPlayers and
 * copies it into lobby data, which other members read back when lobby data changes. Lobby chat
 * messages, parsed through a BitStream over a shared buffer, carry the host's start and search
 * commands to members.
 */
using Photon.Deterministic;
using Steamworks;
using UnityEngine;
using static Steam.PrivateLobbyCallback;
using MSLib.Linq;

/// <summary>
/// Init must run before any lobby call, because it builds the stream and the call results that the
/// other methods use.
/// </summary>
public class CommunityEvent : MonoBehaviour
{
    /// <summary>
    /// Lobby data key holding the event name; creating and joining both filter the lobby list on
    /// it.
    /// </summary>
    public const string LOBBY_NAME_KEY = "name";
    /// <summary>
    /// Lobby data key holding the creator's Steam id as a decimal string, used to give ownership
    /// back when that user re-enters.
    /// </summary>
    public const string OWNER_KEY = "owner";
    public const string IN_GAME_KEY = "ingame";

    /// <summary>
    /// Reads over _dataBuffer, so bytes copied into the buffer by GetLobbyChatEntry become readable
    /// without copying.
    /// </summary>
    private BitStream _stream;

    private byte[] _dataBuffer = new byte[4096];

    /// <summary>
    /// Slot array of fixed length; empty slots hold Nil, and each index matches the same index in
    /// SelectedPlayerKeys.
    /// </summary>
    public CSteamID[] SelectedPlayers = new CSteamID[MAX_SELECTABLE_PLAYERS];
    public const int MAX_SELECTABLE_PLAYERS = 4;

    /// <summary>
    /// Id of the shown "Searching" status message, or -1 when none is shown.
    /// </summary>
    private int _messageID = -1;

    CallResult<LobbyMatchList_t> _requestLobbyListForJoining;
    CallResult<LobbyMatchList_t> _requestLobbyListForCreating;
    CallResult<LobbyCreated_t> _lobbyCreated;
    CallResult<LobbyEnter_t> _lobbyEnter;

    Callback<LobbyChatUpdate_t> _lobbyChatUpdate;
    Callback<LobbyDataUpdate_t> _lobbyDataUpdate;
    Callback<LobbyChatMsg_t> _lobbyChatMessage;
    Callback<PersonaStateChange_t> _personaStateChange;
    Callback<AvatarImageLoaded_t> _avatarImageLoaded;
    Callback<GameLobbyJoinRequested_t> _gameLobbyJoinRequested;

    /// <summary>
    /// Nil when not in a lobby, and every Steam callback for any other lobby id is ignored.
    /// </summary>
    [System.NonSerialized] public CSteamID CurrentLobby;
    [System.NonSerialized] public string LobbyName;

    /// <summary>
    /// ONLY USED ON HOST SIDE!!
    /// </summary>
    [System.NonSerialized] public System.Collections.Generic.List<ulong> PermanentIgnore = new System.Collections.Generic.List<ulong>();

    /// <summary>
    /// ONLY USED ON HOST SIDE!!
    /// </summary>
    [System.NonSerialized] public System.Collections.Generic.List<ulong> TemporaryIgnore = new System.Collections.Generic.List<ulong>();

    /// <summary>
    /// Byte handle made once for IN_GAME_KEY, passed to CompareLobbyMemberData in IsPlayerIngame.
    /// </summary>
    public static readonly InteropHelp.UTF8StringHandle IngameKey = new InteropHelp.UTF8StringHandle(IN_GAME_KEY);

#pragma warning disable

    #region Public Things
    /// <summary>
    /// Raised after a member joins or leaves, after lobby data changes, and after a start message
    /// from the host.
    /// </summary>
    public event System.Action OnPlayersChanged;

    /// <summary>
    /// Flag values as sent by Steam in LobbyChatUpdate_t; OnLobbyChatUpdate switches on the exact
    /// value, so a combined value matches no case.
    /// </summary>
    [System.Flags]
    public enum EChatMemberStateChange
    {
        Enter = 0x0001,
        Left = 0x0002,
        Disconnected = 0x0004,
        Kicked = 0x0008,
        Banned = 0x0010,
    }
    /// <summary>
    /// True only when this client is the current owner of the lobby it is in; every host-only
    /// action checks it.
    /// </summary>
    public bool RemoteLobbyOwner()
    {
        return CurrentLobby.IsValid() &&
            SteamMatchmaking.GetLobbyOwner(CurrentLobby) == SteamUser.GetSteamID();
    }

    public static bool LobbyOwner(CSteamID lobby, CSteamID player)
    {
        return lobby.IsValid() && SteamMatchmaking.GetLobbyOwner(lobby) == player;
    }

    public bool IsInLobby()
    {
        return CurrentLobby.IsValid();
    }

    public int PlayerCount()
    {
        if (CurrentLobby.IsValid())
        {
            return SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);
        }
        return 0;
    }

    public CSteamID GetPlayerByIndex(int i)
    {
        if (CurrentLobby.IsValid())
        {
            return SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
        }
        return CSteamID.Nil;
    }

    /// <summary>
    /// Reads a call result created in Init, so it needs Init first.
    /// </summary>
    public bool SearchingForLobby()
    {
        return _requestLobbyListForJoining.IsActive();
    }

    /// <summary>
    /// Linear search of the members for the owner's id; returns -1 when not in a lobby or when no
    /// member matches.
    /// </summary>
    public int GetLobbyOwnerIndex()
    {
        if (CurrentLobby.IsValid())
        {
            var owner = SteamMatchmaking.GetLobbyOwner(CurrentLobby);
            var count = SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);
            for (int i = 0; i < count; i++)
            {
                if (owner == SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i))
                {
                    return i;
                }
            }
        }

        return -1;
    }

    #endregion


    #region Lobby Creation & Search
    public void Init()
    {
        _stream = new BitStream(_dataBuffer);

        _requestLobbyListForJoining = CallResult<LobbyMatchList_t>.Create(OnLobbyMatchListForJoining);
        _requestLobbyListForCreating = CallResult<LobbyMatchList_t>.Create(OnLobbyMatchListForCreating);
        _lobbyCreated = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
        _lobbyEnter = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
        _lobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(OnLobbyChatUpdate);
        _lobbyDataUpdate = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdate);
        _lobbyChatMessage = Callback<LobbyChatMsg_t>.Create(OnLobbyChatMessage);
    }
    /// <summary>
    /// Creation starts with a search for lobbies with the same name, so two lobbies cannot be
    /// created with one name through this path.
    /// </summary>
    public void CreateLobby(string lobbyName)
    {
        LobbyName = lobbyName;
        SteamMatchmaking.AddRequestLobbyListStringFilter(LOBBY_NAME_KEY, lobbyName, ELobbyComparison.k_ELobbyComparisonEqual);
        SteamAPICall_t handle = SteamMatchmaking.RequestLobbyList();
        _requestLobbyListForCreating.Set(handle);
    }

    private void OnLobbyMatchListForCreating(LobbyMatchList_t data, bool failure)
    {
        if (failure)
        {
            Game.Current.References.NetworkMessages.ShowEventMessage("Menu/CreateRoomFailed");
            return;
        }

        Debug.Log(string.Format("{0} lobbies found", data.m_nLobbiesMatching));

        // Any lobby already using the name fails creation, e.g. one match yields CreateRoomFailed.
        if (data.m_nLobbiesMatching > 0)
        {
            Game.Current.References.NetworkMessages.ShowEventMessage("Menu/CreateRoomFailed");
        }
        else
        {
            // Invisible lobby with room for up to 250 members.
            SteamAPICall_t handle = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeInvisible, 250);
            _lobbyCreated.Set(handle);
        }
    }

    /// <summary>
    /// The bool argument is not read; only m_eResult decides the outcome.
    /// </summary>
    private void OnLobbyCreated(LobbyCreated_t created, bool success)
    {
        if (created.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log(string.Format("OnLobbyCreated  result {0} lobbyId: {1}", created.m_eResult, created.m_ulSteamIDLobby));

            // Save CurrentLobby
            CurrentLobby.m_SteamID = created.m_ulSteamIDLobby;


            // Name and creator id go into lobby data right after creation so that searches by name
            // and the Enter handling can find them.
            SteamMatchmaking.SetLobbyData(CurrentLobby, LOBBY_NAME_KEY, LobbyName);
            SteamMatchmaking.SetLobbyData(CurrentLobby, OWNER_KEY, SteamUser.GetSteamID().ToString());

            // A new lobby starts with empty ignore lists, and the host's own id is put in
            // PermanentIgnore so GetNextPlayer never picks the host.
            ClearIgnorePlayerList();
            PermanentIgnore.Clear();
            PermanentIgnore.Add(SteamUser.GetSteamID().m_SteamID);
        }
        else
        {
            Debug.LogWarning(string.Format("Lobby Creation failed {0}", created.m_eResult));
        }
    }

    public void SearchAndJoinLobby(string lobbyName)
    {
        LobbyName = lobbyName;

        SteamMatchmaking.AddRequestLobbyListStringFilter(LOBBY_NAME_KEY, lobbyName, ELobbyComparison.k_ELobbyComparisonEqual);

        SteamAPICall_t handle = SteamMatchmaking.RequestLobbyList();

        _requestLobbyListForJoining.Set(handle);
    }

    /// <summary>
    /// Joins the first returned lobby whose name data equals LobbyName, checked again here on top
    /// of the request filter; shows NoLobbyFound when the loop ends without a match.
    /// </summary>
    private void OnLobbyMatchListForJoining(LobbyMatchList_t data, bool failure)
    {
        if (failure)
        {
            Game.Current.References.NetworkMessages.ShowEventMessage("Menu/JoinRoomFailed");
            return;
        }

        Debug.Log(string.Format("{0} lobbies found", data.m_nLobbiesMatching));

        for (int i = 0; i < data.m_nLobbiesMatching; i++)
        {
            CSteamID lobby = SteamMatchmaking.GetLobbyByIndex(i);

            string lobbyName = SteamMatchmaking.GetLobbyData(lobby, LOBBY_NAME_KEY);

            if (lobbyName == LobbyName)
            {
                SteamAPICall_t handle = SteamMatchmaking.JoinLobby(lobby);
                _lobbyEnter.Set(handle);
                return;
            }
        }

        Game.Current.References.NetworkMessages.ShowEventMessage("Menu/NoLobbyFound");
    }

    public void Leave()
    {
        if (IsInLobby())
        {
            SteamMatchmaking.LeaveLobby(CurrentLobby);
            // Resetting to Nil makes IsInLobby false and makes later callbacks for the left lobby
            // fail the id check.
            CurrentLobby = CSteamID.Nil;
        }
    }

    #endregion

    #region Matchmaking

    /// <summary>
    /// Only the temporary list is cleared; PermanentIgnore keeps the host.
    /// </summary>
    public void ClearIgnorePlayerList()
    {
        TemporaryIgnore.Clear();
    }

    /// <summary>
    /// Host-only random pick of a member not in either ignore list. Example: 5 members, 1 permanent
    /// and 1 temporary ignore gives un = 3, next in 0..2; the loop skips ignored members and
    /// returns the next-th eligible one. The pick goes into TemporaryIgnore so it is not drawn
    /// again until ClearIgnorePlayerList or until that member leaves.
    /// </summary>
    public CSteamID GetNextPlayer()
    {
        if (RemoteLobbyOwner())
        {
            int p = SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);

            // Count of members still eligible, found by subtracting both list sizes from the
            // member count.
            int un = p - PermanentIgnore.Count - TemporaryIgnore.Count;

            if (un <= 0)
            {
                Debug.LogWarning("Not enough players");
                return CSteamID.Nil;
            }

            int next = Random.Range(0, un);

            for (int i = 0; i < p; i++)
            {
                var sId = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
                ulong id = sId.m_SteamID;

                if (!FastLinq.ContainsNonAlloc(PermanentIgnore, id) && !FastLinq.ContainsNonAlloc(TemporaryIgnore, id))
                {
                    if (next <= 0)
                    {
                        TemporaryIgnore.Add(id);
                        return sId;
                    }

                    next--;
                }
            }
        }

        return CSteamID.Nil;
    }


    #endregion

    #region Callbacks

    /// <summary>
    /// Stores the lobby id only when Steam reports a successful enter; the failure flag is not
    /// read.
    /// </summary>
    private void OnLobbyEnter(LobbyEnter_t enter, bool failure)
    {
        bool success = enter.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;

        Debug.Log(string.Format("OnLobbyJoined  success {0}", success));

        if (success)
        {
            CurrentLobby.m_SteamID = enter.m_ulSteamIDLobby;
        }
    }

    /// <summary>
    /// A member who leaves, disconnects or is kicked is dropped from TemporaryIgnore and from the
    /// selection, so a later pick or slot can reuse the place.
    /// </summary>
    private void OnLobbyChatUpdate(LobbyChatUpdate_t chatUpdate)
    {
        if (chatUpdate.m_ulSteamIDLobby != CurrentLobby.m_SteamID) return;

        EChatMemberStateChange changeType = (EChatMemberStateChange)chatUpdate.m_rgfChatMemberStateChange;

        Debug.Log(string.Format("OnLobbyStateChanged  state:{0} actor:{1} target:{2}",
            changeType, chatUpdate.m_ulSteamIDMakingChange, chatUpdate.m_ulSteamIDUserChanged));

        switch (changeType)
        {
            case EChatMemberStateChange.Kicked:
            case EChatMemberStateChange.Left:
            case EChatMemberStateChange.Disconnected:
                var changedId = new CSteamID(chatUpdate.m_ulSteamIDUserChanged);
                TemporaryIgnore.Remove(changedId.m_SteamID);

                // Remove him if he was selected
                if (IsPlayerSelected(changedId))
                {
                    RemoveSelectedPlayer(changedId);
                }
                break;

            // When the entering member's id equals the stored OWNER_KEY value, ownership is handed
            // back to that member, so a creator who rejoins becomes host again.
            case EChatMemberStateChange.Enter:

                var isLobbyOwner = SteamMatchmaking.GetLobbyData(CurrentLobby, OWNER_KEY) == chatUpdate.m_ulSteamIDUserChanged.ToString();

                if (isLobbyOwner)
                {
                    SteamMatchmaking.SetLobbyOwner(CurrentLobby, new CSteamID(chatUpdate.m_ulSteamIDUserChanged));
                }

                break;
        }

        InvokeOnDataChanged();

        OnPlayersChanged?.Invoke();
    }

    /// <summary>
    /// Non-host members rebuild SelectedPlayers from lobby data here, which is how the host's
    /// selection reaches them.
    /// </summary>
    private void OnLobbyDataUpdate(LobbyDataUpdate_t lobbyUpdate)
    {
        if (lobbyUpdate.m_ulSteamIDLobby != CurrentLobby.m_SteamID)
        {
            return;
        }

        Debug.Log("OnLobbyDataUpdated");

        Debug_PrintLobbyData();

        GetSelectedPlayers();

        OnPlayersChanged?.Invoke();
    }

    /// <summary>
    /// Writes member data; false writes an empty string, which IsPlayerIngame reads as not in game
    /// because it compares against "true".
    /// </summary>
    public void SetIngameStatus(bool ingame)
    {
        SteamMatchmaking.SetLobbyMemberData(CurrentLobby, IN_GAME_KEY, ingame ? "true" : "");
    }

    /// <summary>
    /// Message layout: first byte is a Steam.MessageType, then that type's payload, read in the
    /// same order the sender wrote it.
    /// </summary>
    private void OnLobbyChatMessage(LobbyChatMsg_t chat)
    {
        CSteamID senderId;
        EChatEntryType entryType;

        if (chat.m_ulSteamIDLobby != CurrentLobby.m_SteamID)
        {
            Debug.LogWarning(string.Format("Received chat message for lobby {0} expected {1}", chat.m_ulSteamIDLobby, CurrentLobby));
            return;
        }

        // Copies the message into _dataBuffer, which also backs _stream.
        var readAmount = SteamMatchmaking.GetLobbyChatEntry(CurrentLobby, (int)chat.m_iChatID, out senderId, _dataBuffer, _dataBuffer.Length, out entryType);

        Debug.Log(string.Format("OnChatMessageReceived  senderID:{0} dataLength:{1}", chat.m_ulSteamIDUser, readAmount));

        // The stream is rewound and set to reading before each message, so parsing always starts
        // at the new message's first byte.
        _stream.Position = 0;
        _stream.Reading = true;

        Steam.MessageType messageType = (Steam.MessageType)_stream.ReadByte();

        switch (messageType)
        {
            case Steam.MessageType.StartCharacterSelection:

                // Accepted only from the current owner and ignored on the host itself, which sends
                // it.
                if (senderId == SteamMatchmaking.GetLobbyOwner(CurrentLobby) &&
                    !RemoteLobbyOwner())
                {
                    // Selection is read from lobby data first so IsOwnSelected sees the host's
                    // latest slots.
                    GetSelectedPlayers();

                    if (IsOwnSelected())
                    {
                        if (Game.Current.MainState.State != EGameState.CommunityEvent)
                        {
                            Game.Current.NavigateBack(Game.Current.MainState, EGameState.CommunityEvent);
                        }

                        // Region byte, room key and round settings follow the type byte in that
                        // order; only selected members read them and join the Quantum room in
                        // character selection.
                        CloudRegionCode region = (CloudRegionCode)_stream.ReadByte();
                        string key = _stream.ReadString();

                        Game.Current.PlayRoundSettings.Serialize(_stream);

                        Game.Current.References.QuantumRoom.JoinPrivateLobbyInCharacterSelection(region, key);
                    }

                    OnPlayersChanged?.Invoke();
                }
                break;
            case Steam.MessageType.GameplaySelectionUpdate:
                // Only the host sends gameplay selection updates
                if (senderId == SteamMatchmaking.GetLobbyOwner(CurrentLobby) &&
                    !RemoteLobbyOwner())
                {
                    // The selection fills itself from the stream after the type byte.
                    Steam.GameplaySelection sel = new Steam.GameplaySelection();
                    sel.Serialize(_stream);

                    InvokeOnGameplaySelectionUpdate(sel);

                    // A "Searching" status is shown once while a search is running and hidden when
                    // it stops; _messageID stops a second message from being shown.
                    if (sel.Search != Steam.GameplaySelection.SearchState.None)
                    {
                        if (_messageID == -1)
                        {
                            _messageID = Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/Searching", "...");
                        }
                    }
                    else
                    {
                        if (_messageID != -1)
                        {
                            Game.Current.References.NetworkMessages.HideStatusMessage(_messageID);
                            _messageID = -1;
                        }
                    }
                }

                break;
        }
    }

    #endregion

    #region Selection without duplications

    /// <summary>
    /// Host-only; puts the player in the first empty slot and publishes all slots. A player already
    /// selected, or a selection with all four slots full, changes nothing.
    /// </summary>
    public void AddSelectPlayer(CSteamID player)
    {
        if (IsPlayerSelected(player))
        {
            return;
        }

        // Only the hosts should select other players.
        if (!RemoteLobbyOwner())
        {
            return;
        }

        for (int i = 0; i < MAX_SELECTABLE_PLAYERS; i++)
        {
            if (!SelectedPlayers[i].IsValid())
            {
                SelectedPlayers[i] = player;
                SetSelectedPlayers();
                break;
            }
        }
    }

    /// <summary>
    /// Host-only; removes the player and moves later slots down a place. Example: [A,B,C,D] without
    /// B gives [A,C,D,Nil], then all slots are published.
    /// </summary>
    public void RemoveSelectedPlayer(CSteamID player)
    {
        // Only the hosts should remove other players.
        if (!RemoteLobbyOwner())
        {
            return;
        }

        // Holds the index after the match, where the shift starts, or -1 when the player is not
        // selected.
        int i2 = -1;
        for (int i = 0; i < SelectedPlayers.Length; i++)
        {
            if (SelectedPlayers[i] == player)
            {
                i2 = i + 1;
                break;
            }
        }

        if (i2 == -1)
        {
            return;
        }

        for (int i = i2; i < SelectedPlayers.Length; i++)
        {
            SelectedPlayers[i - 1] = SelectedPlayers[i];
        }
        SelectedPlayers[SelectedPlayers.Length - 1] = CSteamID.Nil;

        SetSelectedPlayers();
    }

    public bool IsPlayerSelected(CSteamID player)
    {
        return PlayerSelectionIndex(player) != -1;
    }

    /// <summary>
    /// Returns -1 when not in a lobby or when the player is invalid, so empty Nil slots never count
    /// as a selection.
    /// </summary>
    public int PlayerSelectionIndex(CSteamID player)
    {
        if (IsInLobby())
        {
            if (player.IsValid())
            {
                for (int i = 0; i < SelectedPlayers.Length; i++)
                {
                    if (SelectedPlayers[i] == player)
                    {
                        return i;
                    }
                }
            }
        }
        return -1;
    }

    public bool IsOwnSelected()
    {
        return IsPlayerSelected(SteamWrapper.OwnID);
    }

    public int OwnSelectionIndex()
    {
        return PlayerSelectionIndex(SteamWrapper.OwnID);
    }

    #endregion

    #region Selection over network and Data

    /// <summary>
    /// A member is in game only when that member's IN_GAME_KEY data equals "true".
    /// </summary>
    public static bool IsPlayerIngame(CSteamID lobbyID, CSteamID playerID)
    {
        return lobbyID.IsValid() && playerID.IsValid() && SteamMatchmaking.CompareLobbyMemberData(lobbyID, playerID, IngameKey, "true");
    }

    public bool IsPlayerIngame(CSteamID playerID)
    {
        return IsPlayerIngame(CurrentLobby, playerID);
    }

    /// <summary>
    /// One lobby data key per slot; four entries, matching MAX_SELECTABLE_PLAYERS.
    /// </summary>
    private static readonly string[] SelectedPlayerKeys = { "selectedPlayers_0", "selectedPlayers_1", "selectedPlayers_2", "selectedPlayers_3" };
    /// <summary>
    /// Replaces every slot from lobby data; a missing or unparsable value becomes Nil.
    /// </summary>
    public void GetSelectedPlayers()
    {
        for (int i = 0; i < SelectedPlayers.Length; i++)
        {
            var key = SteamMatchmaking.GetLobbyData(CurrentLobby, SelectedPlayerKeys[i]);
            if (ulong.TryParse(key, out ulong id))
            {
                SelectedPlayers[i] = new CSteamID(id);
            }
            else
            {
                SelectedPlayers[i] = CSteamID.Nil;
            }
        }
    }

    /// <summary>
    /// Writes each slot's id as a decimal string; an empty Nil slot writes "0", which
    /// GetSelectedPlayers reads back as an invalid id.
    /// </summary>
    public void SetSelectedPlayers()
    {
        for (int i = 0; i < SelectedPlayers.Length; i++)
        {
            SteamMatchmaking.SetLobbyData(CurrentLobby, SelectedPlayerKeys[i], SelectedPlayers[i].m_SteamID.ToString());
        }
    }

    #endregion

    #region Debugs

    private void Debug_PrintLobbyData()
    {
        int count = SteamMatchmaking.GetLobbyDataCount(CurrentLobby);
        for (int i = 0; i < count; i++)
        {
            // Key buffer of 255 characters and value buffer of 255 * 32 = 8160 characters.
            if (SteamMatchmaking.GetLobbyDataByIndex(CurrentLobby, i, out string key, 255, out string value, 255 * 32))
            {
                Debug.Log("key " + key + " value " + value);
            }
            else
            {
                Debug.LogError("Couldn't get key value pair");
            }
        }

        if (count == 0)
        {
            Debug.Log("Ther is no lobby data");
        }
    }

    /// <summary>
    /// Logs the member count and each member's id in index order.
    /// </summary>
    private void Debug_PrintLobbyMembers()
    {
        int count = SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);

        Debug.Log(string.Format("MemberCount {0}", count));
        for (int i = 0; i < count; i++)
        {
            Debug.Log(string.Format("Lobby member {0} {1}", i, SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i)));
        }
    }

    #endregion
}
