/*
 * Drives the private lobby screen while that menu state is active. Init caches the shared lobby
 * object, so it has to run before StateEnter. StateEnter subscribes UpdateUI and the gameplay
 * panel to the lobby callbacks, and StateExit removes both handlers again. UpdateUI turns lobby
 * ownership, player count and version-mismatch flags into button and panel visibility. Leave
 * navigates out, and the exit hook drops the lobby only when the move is a back navigation.
 */
using I2.Loc;
using Quantum.Retimed.Assets;
using UnityEngine;

public class PrivateLobbyState : MonoBehaviour, IState {
  public UIButton[] ContinueButtons;
  public UIButton SingleplayerButton;
  public GameObject VersionMissmatchRoot;
  public GameObject AnyVersionMissmatch;
  public GameObject OwnVersionMissmatch;
  public LocalizationParamsManager Region;
  public Steam.GameplaySelectionUIReferences GameplayReferences;

  PrivateLobby _privateLobby;
  #region State
  public int Priority => 50;
  public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return state == EGameState.PrivateLobby; }

  public void Init() {
    _privateLobby = Game.Current.References.PrivateLobby;
  }

  public void StateEnter(EGameState previousState, EGameState currentState) {
    // These handlers are removed in StateExit; if either side changes, a handler would stay
    // registered or be removed twice.
    Steam.PrivateLobbyCallback.OnDataChanged += UpdateUI;
    Steam.PrivateLobbyCallback.OnGameplaySelectionUpdate += GameplayReferences.OnGameplaySelectionUpdate;
    GameplayReferences.Reset();
    UpdateUI();

    gameObject.SetActive(true);
  }

  public void StateUpdate(UIInput uiInput) { }

  public void StateExit(EGameState previouseState, EGameState currentState) {
    // Only a back navigation leaves the lobby. Moving forward from here keeps the lobby for the
    // next menus.
    if (Game.Current.IsNavigatingBack) {
      _privateLobby.LeaveAndClearLobby();
    }

    gameObject.SetActive(false);

    Steam.PrivateLobbyCallback.OnDataChanged -= UpdateUI;
    Steam.PrivateLobbyCallback.OnGameplaySelectionUpdate -= GameplayReferences.OnGameplaySelectionUpdate;
  }

  public void UpdateUI() {
    var lobbyowner = _privateLobby.LobbyOwner();
    // Continue stays usable only when the local user owns a lobby that has players and no version
    // mismatch, whether decided or undecided.
    var inactive = !lobbyowner || _privateLobby.Players.Count <= 0 || _privateLobby.VersionMissmatch || _privateLobby.UndecidedVersionMissmatch;

    for (var i = 0; i < ContinueButtons.Length; i++) {
      // Null entries are skipped, so unused array slots are harmless.
      if (ContinueButtons[i] != null) { ContinueButtons[i].Inactive = inactive; }
    }

    VersionMissmatchRoot.SetActive(_privateLobby.VersionMissmatch);
    // The generic mismatch text and the own-version text show alternately. The surrounding
    // VersionMissmatchRoot decides whether either is visible.
    AnyVersionMissmatch.SetActive(!_privateLobby.OwnVersionMissmatch);
    OwnVersionMissmatch.SetActive(_privateLobby.OwnVersionMissmatch);
    // Only non-owners in a populated lobby get the single-player way out.
    SingleplayerButton.gameObject.SetActive(!lobbyowner && _privateLobby.Players.Count > 0);

    if (lobbyowner) {
      Region.gameObject.SetActive(true);
      // The region name is a localization term built from the current cloud region, so each region
      // needs a matching entry.
      var regionString = LocalizationManager.GetTranslation("Settings/Network/Region/" + PhotonNetwork.CloudRegion);
      Region.SetParameterValue("RegionName", regionString);
    } else {
      Region.gameObject.SetActive(false);
    }
  }

  public void Leave() {
    // Returns to level-mode selection if the main state holds it, and to the main menu otherwise.
    if (Game.Current.MainState.HasState(EGameState.LevelModeSelection)) {
      Game.Current.NavigateBack(Game.Current.MainState, EGameState.LevelModeSelection);
    } else {
      Game.Current.NavigateBack(Game.Current.MainState, EGameState.MainMenu);
    }
  }

  public void StateChange(EGameState previouseState, EGameState currentState) { }
  #endregion
}
