/*
 * Single-instance UI cache; AppliedKillCap starts at int.MinValue.
 */
using UnityEngine;
using Quantum;

[System.Serializable]
[LocalComponent(LocalComponent.TargetType.Single)]
public class UICache
{
    public int AppliedKillCap = int.MinValue;
}
