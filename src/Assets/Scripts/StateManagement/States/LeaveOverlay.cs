/*
 * Registers a state that reports itself active in every game state, since IsActiveDuringState
 * always returns true, while its init, enter, update, change and exit hooks all do nothing.
 */
using Quantum;
using UnityEngine;

public class LeaveOverlay : MonoBehaviour, IState
{
    #region State Management

    public int Priority => 50;
    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return true; }
    public void Init() { }
    public void StateEnter(EGameState previousState, EGameState currentState) { }
    public void StateUpdate(UIInput uiInput) { }
    public void StateChange(EGameState previouseState, EGameState currentState) { }
    public void StateExit(EGameState previouseState, EGameState currentState) { }
    #endregion
}
