/*
 * Holds state-machine data: the current state, a change-in-progress flag, a navigation stack,
 * queued next states and active state objects; HasState searches only NavigationStack, linearly.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateData {
  public           EGameState     State;
  public           bool           StateChanging   = false;
  
  public List<EGameState> NavigationStack = new List<EGameState>();
  public System.Collections.Generic.Queue<EGameState> NextGameStates = new System.Collections.Generic.Queue<EGameState>();
  public List<IState>    ActiveStates    = new List<IState>();
  public           int            StateUpdateIndex;

  public bool HasState(EGameState state) {
    for (int i = 0, count = NavigationStack.Count; i < count; i++) {
      if (NavigationStack[i] == state) {
        return true;
      }
    }

    return false;
  }
}
