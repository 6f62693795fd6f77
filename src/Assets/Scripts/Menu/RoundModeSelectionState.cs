/*
 * Shows the round-mode menu and hides the single-player buttons when the current round settings
 * are for online play.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class RoundModeSelectionState : MonoBehaviour, IState {
  public GameObject[] SinglePlayerButtons;
  #region State
  public int Priority => 50;

  public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return state == EGameState.RoundModeSelection; }

  public void Init() { }

  public void StateEnter(EGameState previousState, EGameState currentState) {
    RoundSettings settings = Game.Current.PlayRoundSettings;
    for (var i = 0; i < SinglePlayerButtons.Length; i++) {
      // Null slots in the array are skipped.
      if (SinglePlayerButtons[i] != null) { SinglePlayerButtons[i].SetActive(settings.LevelMode != LevelMode.Online); }
    }
    gameObject.SetActive(true);
  }

  public void StateUpdate(UIInput uiInput) { }
  public void StateChange(EGameState previouseState, EGameState currentState) { }

  public void StateExit(EGameState previouseState, EGameState currentState) {
    gameObject.SetActive(false);
  }
  #endregion
}
