/*
 * Component holding WalkerTrigger settings, marked to run in edit mode as well.
 */
using Quantum;
using UnityEngine;

[ExecuteInEditMode]
public class WalkerTriggerReference : MonoBehaviour
{
  public WalkerTrigger Settings;
}
