/*
 * Shows no controller assignment here; Show only writes a debug log line.
 */
using UnityEngine;

public static class DisplaySwitchControllerAssignment {
  public static void Show() {
    Debug.Log("Controller assignment is only shown on Nintendo Switch");
  }
}
