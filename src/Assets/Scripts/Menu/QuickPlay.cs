/*
 * Runs the online quick-play screen, where the player picks duel and/or free-for-all and starts or
 * aborts matchmaking. The chosen modes live as bit flags in UserSettings.MatchType. On entry the
 * round settings are replaced with fresh online ones, and any mode the lobby is too large for is
 * cleared. While the state is active, a lobby data change re-applies that restriction, and
 * UpdateUI refreshes the buttons every frame from the room's search status. The settings file is
 * written on exit.
 */
using I2.Loc;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;
using UnityEngine;

public class QuickPlay : MonoBehaviour, IState {
  public UIButton DuelButton;
  public UIButton FreeForAllButton;
  public Localize SearchDescription;
  public Localize SearchButtonLabel;
  public UIButton SearchButton;
  public GameObject BackButton;
  public GameObject SinglePlayerButton;

  public int Priority => 50;
  public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return state == EGameState.QuickPlay; }

  public void StateEnter(EGameState previousState, EGameState currentState) {
    // Any earlier round settings are discarded here. Only OnlineMatchmaking is set explicitly.
    Game.Current.PlayRoundSettings = new RoundSettings {
      OnlineMatchmaking = true
    };
    RestrictAllowedMatchTypes();
    UpdateUI();

    // This subscription is paired with the unsubscribe in StateExit.
    Steam.PrivateLobbyCallback.OnDataChanged += UpdateMatchTypesAndUI;
  }

  public void StateUpdate(UIInput uiInput) {
    UpdateUI();
  }

  void UpdateMatchTypesAndUI() {
    RestrictAllowedMatchTypes();
    UpdateUI();
  }

  /// <summary>
  /// Works out which modes the lobby size still allows, then masks the stored selection down to
  /// them. With 3 lobby players only FreeForAll is allowed, so a selected Duel bit is cleared and a
  /// FreeForAll bit is kept.
  /// </summary>
  void RestrictAllowedMatchTypes() {
    var lobbyPlayerCount = Game.Current.References.PrivateLobby.Players.Count;
    var allowedMatchTypes = EMatchType.None;

    if (lobbyPlayerCount < 2) {
      allowedMatchTypes |= EMatchType.Duel;
    }
    if (lobbyPlayerCount < 4) {
      allowedMatchTypes |= EMatchType.FreeForAll;
    }

    UserSettings.MatchType &= allowedMatchTypes;
  }

  void UpdateUI() {
    var privateLobby = Game.Current.References.PrivateLobby;
    var quantumRoom = Game.Current.References.QuantumRoom;

    var playerCountInPrivateLobby = privateLobby.Players.Count;
    var roomIsSearching = quantumRoom.IsRoomSearching();
    var roomIsCancelling = quantumRoom.IsRoomSearchCanceling();
    var isPrivateLobbyOwner = privateLobby.LobbyOwner();
    var matchType = UserSettings.MatchType;

    // These limits match RestrictAllowedMatchTypes: duel needs at most 1 lobby player,
    // free-for-all at most 3.
    DuelButton.Inactive = playerCountInPrivateLobby > 1;
    FreeForAllButton.Inactive = playerCountInPrivateLobby > 3;
    DuelButton.ApplySubstyle((matchType & EMatchType.Duel) != 0 ? UIElementSubstate.Selected : UIElementSubstate.Unselected);
    FreeForAllButton.ApplySubstyle((matchType & EMatchType.FreeForAll) != 0 ? UIElementSubstate.Selected : UIElementSubstate.Unselected);

    // While searching, the text offers an abort. Otherwise it asks for a mode until the flags form
    // a valid match type.
    SearchDescription.Term = roomIsSearching
     ? "Menu/AbortOnlineSearchDesciption"
     : QuantumRoomHelper.MatchTypeValid(matchType) ? "Menu/SearchDesciption" : "Menu/SelectAGameMode";

    SearchButtonLabel.Term = roomIsCancelling
      ? "Menu/AbortingOnlineSearch"
      : roomIsSearching ? "Menu/Abort" : "Menu/Search";

    SearchButton.Inactive = roomIsCancelling;

    // Back is hidden during a search and the single-player button takes its place.
    BackButton.SetActive(!roomIsSearching);
    SinglePlayerButton.SetActive(roomIsSearching);
  }

  public void ToggleDuelButton() {
    ToggleMatchTypeButton(EMatchType.Duel);
  }

  public void ToggleFreeForAllButton() {
    ToggleMatchTypeButton(EMatchType.FreeForAll);
  }

  /// <summary>
  /// Any running search is stopped first, so the search never continues with a stale mode set. The
  /// XOR then flips just this one flag.
  /// </summary>
  public void ToggleMatchTypeButton(EMatchType matchType) {
    Game.Current.References.QuantumRoom.TryStopRoomSearch();
    UserSettings.MatchType ^= matchType;
    UpdateUI();
  }

  public void ToggleSearching() {
    Game.Current.References.QuantumRoom.TryToggleRoomSearch(UserSettings.MatchType);
    UpdateUI();
  }

  public void StateExit(EGameState previouseState, EGameState currentState) {
    UserSettings.WriteInitFile();
    Steam.PrivateLobbyCallback.OnDataChanged -= UpdateMatchTypesAndUI;
  }

  public void Init() { }
  public void StateChange(EGameState previouseState, EGameState currentState) { }
}
