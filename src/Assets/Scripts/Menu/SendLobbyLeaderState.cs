/*
 * While any lobby-related menu state is active, sends the local gameplay selection to the lobby.
 * It does this on entering a state and again every frame. Each check builds a snapshot from the
 * game state, round settings, match type and search status. It sends the snapshot to the private
 * lobby and/or the community event lobby when RemoteLobbyOwner() is true for them, and only when
 * the snapshot differs from the one sent last.
 */
using Quantum.Retimed.Assets;
using Steam;
using UnityEngine;

public class SendLobbyLeaderState : MonoBehaviour, IState {
  /// <summary>
  /// The last snapshot sent. StateExit doesn't clear it, so coming back with an unchanged selection
  /// sends nothing.
  /// </summary>
  GameplaySelection _lastSentGameplay;
  #region State
  public int Priority => 50;

  public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) {
    return state == EGameState.PrivateLobby ||
      state == EGameState.OnlineModeSelection ||
      state == EGameState.QuickPlay ||
      state == EGameState.RoundModeSelection ||
      state == EGameState.TeamModeSelectionDuel ||
      state == EGameState.TeamModeSelectionFreeForAll ||
      state == EGameState.BOxSelection;
  }

  public void SendCurrentGameplaySelectionIfNecessary() {
    var privateLobby = Game.Current.References.PrivateLobby;
    var communityEvent = Game.Current.References.CommunityEvent;

    if (privateLobby.RemoteLobbyOwner() || communityEvent.RemoteLobbyOwner()) {
      var searchState = Game.Current.References.QuantumRoom.IsRoomSearching() ? GameplaySelection.SearchState.Searching : GameplaySelection.SearchState.None;
      GameplaySelection currentGameplay = new GameplaySelection(Game.Current.State, Game.Current.PlayRoundSettings, UserSettings.MatchType, searchState);

      // Comparing with the last snapshot keeps the per-frame check from sending the same selection
      // again.
      if (!currentGameplay.Equals(_lastSentGameplay)) {
        if (privateLobby.RemoteLobbyOwner()) {
          LobbyUtil.SendGameplaySelectionUpdate(privateLobby.CurrentLobby, currentGameplay);
        }

        if (communityEvent.RemoteLobbyOwner()) {
          LobbyUtil.SendGameplaySelectionUpdate(communityEvent.CurrentLobby, currentGameplay);
        }

        // Saved only after a send, so an unchanged selection sends nothing until something in it
        // changes.
        _lastSentGameplay = currentGameplay;
      }
    }
  }

  public void Init() { }

  public void StateEnter(EGameState previousState, EGameState currentState) {
    SendCurrentGameplaySelectionIfNecessary();
  }

  public void StateUpdate(UIInput uiInput) {
    SendCurrentGameplaySelectionIfNecessary();
  }

  public void StateChange(EGameState previouseState, EGameState currentState) { }

  public void StateExit(EGameState previouseState, EGameState currentState) { }
  #endregion
}
