/*
 * Drives the community-event lobby screen while the CommunityEvent game state is active. It shows
 * the lobby owner, a paged list of the other lobby members and the selected players. The search
 * button is enabled only when RemoteLobbyOwner() is true, no selected player is in a game, and at
 * least two valid players are selected. Entering the state subscribes UpdateUI to player changes
 * and gameplay-selection updates and marks the lobby as not in game; exiting removes both
 * subscriptions, marks it in game again and writes the settings file. StartPlay hands the
 * selection to the Quantum room, and GetMultiplePlayers and GetNextPlayer pick extra players,
 * recording each pick in _invitedPlayers.
 */
using System.Collections.Generic;
using I2.Loc;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed;
using Quantum.Retimed.Assets;
using Steam;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CommunityEventState : MonoBehaviour, IState
{
    public TextMeshProUGUI PlayerCount;
    public TextMeshProUGUI LobbyName;
    public UIButton SearchButton;
    public GameObject BackButton;
    public TextMeshProUGUI PageIndex;
    public GameplaySelectionUIReferences GameplayReferences;
    public PlayerSelectionButton LobbyOwnerButton;
    public PlayerSelectionButton[] UnselectedPlayerButtons;
    public PlayerSelectionButton[] SelectedPlayersButtons;
    public GameObject PlayerSelectionLeftArrow;
    public GameObject PlayerSelectionRightArrow;

    /// <summary>
    /// Steam IDs already handed out by GetMultiplePlayers; GetNextPlayer skips them, so the same
    /// member is not picked again.
    /// </summary>
    private List<ulong> _invitedPlayers = new List<ulong>();
    /// <summary>
    /// Maps Steam IDs to a time value; GetNextPlayer prefers members with no entry here and
    /// otherwise picks the one with the smallest value.
    /// </summary>
    private Dictionary<ulong, float> _lastPlayers = new Dictionary<ulong, float>();
    /// <summary>
    /// Cached values of what the labels currently show; the -1 starting values never match a real
    /// count or page, so the first UpdateUI writes both labels.
    /// </summary>
    private int _displayedPlayerCount = -1;
    private int _pageIndex = 0;
    private int _displayedPageIndex = -1;
    private int _displayedPageCount = -1;
    private const int TARGET_PLAYER_COUNT = 2;
    /// <summary>
    /// Last valid page index, not the number of pages: two is taken off the player count before
    /// dividing by the button count and rounding down. With 10 players and 4 buttons this is
    /// floor(8 / 4) = 2, so pages 0 to 2 exist and the label reads up to 3/3.
    /// </summary>
    private int _pageCount => Mathf.FloorToInt((float)Mathf.Max(0, Game.Current.References.CommunityEvent.PlayerCount() - 2) / UnselectedPlayerButtons.Length);
    #region State Management

    public int Priority => 50;
    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return state == EGameState.CommunityEvent; }
    public void StateEnter(EGameState previousState, EGameState currentState)
    {
        // Each visit starts from fresh default round settings.
        Game.Current.PlayRoundSettings = new RoundSettings();

        var community = Game.Current.References.CommunityEvent;

        LobbyName.text = ScriptLocalization.Menu.CommunityEvent + ": " + community.LobbyName;

        // Removed again in StateExit; the add and remove must stay paired, or UpdateUI keeps
        // running after the state is left.
        community.OnPlayersChanged += UpdateUI;
        PrivateLobbyCallback.OnGameplaySelectionUpdate += GameplayReferences.OnGameplaySelectionUpdate;

        //set the ingamestatus to false because no one is playing at the moment
        community.SetIngameStatus(false);

        //apply gameplay selection setting
        GameplayReferences.Reset();

        // Fills the screen immediately instead of waiting for the first StateUpdate.
        UpdateUI();
    }
    public void StateUpdate(UIInput uiInput)
    {
        // Rebuilds the UI every frame as well as on OnPlayersChanged, so room state that is only
        // read inside UpdateUI shows up within a frame.
        UpdateUI();
    }    
    public void StateExit(EGameState previouseState, EGameState currentState)
    {        
        var community = Game.Current.References.CommunityEvent;

        community.OnPlayersChanged -= UpdateUI;
        community.SetIngameStatus(true);
        PrivateLobbyCallback.OnGameplaySelectionUpdate -= GameplayReferences.OnGameplaySelectionUpdate;

        UserSettings.WriteInitFile();
    }


    public void Init()
    {
    }
    public void StateChange(EGameState previouseState, EGameState currentState)
    {
    }



    /// <summary>
    /// Reads the lobby and room state afresh and applies it to every button, so it can run any
    /// number of times; the two text labels are only rewritten when their value changes.
    /// </summary>
    private void UpdateUI()
    {
        var community = Game.Current.References.CommunityEvent;
        var room = Game.Current.References.QuantumRoom;

        var playerCount = community.PlayerCount();
        var isAssemblingRoom = room.IsAssemblingRoom();
        var isRoomSearchCanceling = room.IsRoomSearchCanceling();
        var remoteLobbyOwner = community.RemoteLobbyOwner();
        var selectedPlayers = community.SelectedPlayers;
        var lobbyID = community.CurrentLobby;

        var lobbyOwnerIndex = community.GetLobbyOwnerIndex();
        LobbyOwnerButton.Init(lobbyID, community.GetPlayerByIndex(lobbyOwnerIndex));

        //initialize the unselected players
        int playerIndex = _pageIndex * UnselectedPlayerButtons.Length;
        // The lobby owner has its own button, so its index is skipped in the paged list. A page
        // starts at the page index times the button count, shifted by one when the owner comes
        // before it. For example, with 4 buttons and the owner at index 2, page 1 starts at 5 and
        // shows 5 to 8, while page 0 shows 0, 1, 3 and 4.
        if (playerIndex > lobbyOwnerIndex)
        {
            playerIndex++;
        }

        for (int i = 0; i < UnselectedPlayerButtons.Length; i++)
        {
            // Skips the owner when it falls inside the current page.
            if (playerIndex == lobbyOwnerIndex)
            {
                playerIndex++;
            }

            var button = UnselectedPlayerButtons[i];

            if (playerIndex < playerCount)
            {
                var playerID = community.GetPlayerByIndex(playerIndex);
                button.Init(lobbyID, playerID);
            }
            else
            {
                // Buttons past the last player are hidden.
                button.gameObject.SetActive(false);
            }

            playerIndex++;
        }

        //initialize the selected players
        bool hasPlayerInGaming = false;
        int selectedPlayerCount = 0;
        // Walks every slot of SelectedPlayers, so SelectedPlayersButtons needs at least as many
        // entries; invalid slots are still passed to Init but are not counted.
        for (int i = 0; i < selectedPlayers.Length; i++)
        {
            SelectedPlayersButtons[i].Init(lobbyID, selectedPlayers[i], true);
            // A single selected player who is still in a game is enough to block the search.
            hasPlayerInGaming |= CommunityEvent.IsPlayerIngame(lobbyID, selectedPlayers[i]);

            if (selectedPlayers[i].IsValid())
            {
                selectedPlayerCount++;
            }
        }

        //do not let the remote lobby owner start the search if there are players in ingame
        SearchButton.Inactive = isRoomSearchCanceling || !remoteLobbyOwner || hasPlayerInGaming || selectedPlayerCount < TARGET_PLAYER_COUNT;
        // The back button is hidden only while a room is being assembled and RemoteLobbyOwner() is
        // true.
        BackButton.SetActive(!isAssemblingRoom || !remoteLobbyOwner);

        if (_displayedPlayerCount != playerCount)
        {
            PlayerCount.text = string.Format("Players: {0}", playerCount);
            _displayedPlayerCount = playerCount;
        }

        if (_displayedPageIndex != _pageIndex || _displayedPageCount != _pageCount)
        {
            PageIndex.text = string.Format("{0}/{1}", _pageIndex + 1, _pageCount + 1);
            _displayedPageIndex = _pageIndex;
            _displayedPageCount = _pageCount;
        }

        // An arrow shows only when a further page exists in that direction; because _pageCount is
        // the last index, the right arrow hides on that page.
        PlayerSelectionLeftArrow.SetActive(_pageIndex > 0);
        PlayerSelectionRightArrow.SetActive(_pageIndex < _pageCount);
    }

    public void ChangePageIndex(int change)
    {
        // Clamps to the valid range: with _pageCount 2, a +1 on page 2 stays on 2 and a -1 on page
        // 0 stays on 0.
        _pageIndex = Mathf.Clamp(_pageIndex + change, 0, _pageCount);
    }

    public void StartPlay()
    {
        // Ignores the request while any network action is running.
        if (Game.Current.References.QuantumRoom.NetworkAction != ENetworkAction.Idle) return;
        // The valid selection is captured here, so the callbacks below use this snapshot even if
        // the selection changes later.
        var selected = System.Array.FindAll(Game.Current.References.CommunityEvent.SelectedPlayers, p => p.IsValid());
        // Passes the target of two players and two callbacks. The first gives the selected IDs as
        // strings; the second gives one more player's ID, or null when GetMultiplePlayers finds
        // nobody.
        Game.Current.References.QuantumRoom.TryAssemblingRoom(TARGET_PLAYER_COUNT,
            () => System.Array.ConvertAll(selected, p => p.m_SteamID.ToString()),
            () => GetMultiplePlayers(1)?[0].m_SteamID.ToString());
    }

    /// <summary>
    /// Collects count players through GetNextPlayer and adds each one to _invitedPlayers so that
    /// later picks exclude it. It returns all or nothing: if the pick at step i fails, the i IDs
    /// added in this call are removed from the end of the list and null is returned. For example,
    /// with count 3 and a failure at step 2, two entries are removed.
    /// </summary>
    public CSteamID[] GetMultiplePlayers(int count)
    {
        CSteamID[] players = new CSteamID[count];
        for (int i = 0; i < count; i++)
        {
            CSteamID player = GetNextPlayer(_invitedPlayers, _lastPlayers);
            if (player.IsValid())
            {
                _invitedPlayers.Add(player.m_SteamID);
                players[i] = player;
            }
            else
            {
                _invitedPlayers.RemoveRange(_invitedPlayers.Count - i, i);
                return null;
            }
        }
        return players;
    }

    /// <summary>
    /// Returns the next player to invite if any connected and unexcluded player exists, otherwise returns an invalid SteamID (CSteamID.Nil)
    /// </summary>
    public CSteamID GetNextPlayer(List<ulong> excludedPlayers, Dictionary<ulong, float> lastPlayers)
    {
        var community = Game.Current.References.CommunityEvent;
        // Only a client for which RemoteLobbyOwner() is true picks players; every other client
        // gets CSteamID.Nil.
        if (community.RemoteLobbyOwner())
        {
            var lobbyNumMembers = SteamMatchmaking.GetNumLobbyMembers(community.CurrentLobby);
            int numAvailablePlayers = 0;
            int numAvailableNewPlayers = 0;
            // The first pass counts members who are not excluded and, among them, those with no
            // entry in lastPlayers.
            for (int i = 0; i < lobbyNumMembers; i++)
            {
                var user = SteamMatchmaking.GetLobbyMemberByIndex(community.CurrentLobby, i);
                if (!excludedPlayers.Contains(user.m_SteamID))
                {
                    numAvailablePlayers++;
                    if (!lastPlayers.ContainsKey(user.m_SteamID))
                    {
                        numAvailableNewPlayers++;
                    }
                }
            }

            if (numAvailableNewPlayers > 0)
            {
                // Random.Range with int bounds excludes the upper bound, giving 0 to
                // numAvailableNewPlayers - 1. The second pass counts down over the same members in
                // lobby order: with three new members and a roll of 1, the first is skipped and
                // the second is returned.
                var randomPlayerIndex = Random.Range(0, numAvailableNewPlayers);
                for (int i = 0; i < lobbyNumMembers; i++)
                {
                    var user = SteamMatchmaking.GetLobbyMemberByIndex(community.CurrentLobby, i);
                    if (!excludedPlayers.Contains(user.m_SteamID) && !lastPlayers.ContainsKey(user.m_SteamID))
                    {
                        if (randomPlayerIndex <= 0)
                        {
                            return user;
                        }
                        randomPlayerIndex--;
                    }
                }
            }
            else if (numAvailablePlayers > 0)
            {
                // When every available member has an entry, the one with the smallest stored value
                // wins. On a tie the first in lobby order is kept, since only a strictly smaller
                // value replaces it.
                var oldestPlayer = CSteamID.Nil;
                var oldestTime = float.MaxValue;
                for (int i = 0; i < lobbyNumMembers; i++)
                {
                    var user = SteamMatchmaking.GetLobbyMemberByIndex(community.CurrentLobby, i);
                    if (!excludedPlayers.Contains(user.m_SteamID) && lastPlayers.TryGetValue(user.m_SteamID, out var lastTime))
                    {
                        if (lastTime < oldestTime)
                        {
                            oldestTime = lastTime;
                            oldestPlayer = user;
                        }
                    }
                }

                return oldestPlayer;
            }            
        }
        return CSteamID.Nil;
    }
    #endregion
}
