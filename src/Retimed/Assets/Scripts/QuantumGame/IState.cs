/// <summary>
/// Exposes a Priority, decides per EGameState whether to be active, and receives state enter,
/// update, change and exit callbacks.
/// </summary>
public interface IState {
  int Priority { get; }
  void Init();
  bool IsActiveDuringState(EGameState state, bool isAllreadyActive);
  void StateEnter(EGameState previousState, EGameState currentState);
  void StateUpdate(UIInput input);
  void StateChange(EGameState previousState, EGameState currentState);
  void StateExit(EGameState previousState, EGameState currentState);
}
