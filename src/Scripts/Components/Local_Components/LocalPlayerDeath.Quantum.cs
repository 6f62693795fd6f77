/*
 * Local player death data storing the death state that was applied.
 */
using UnityEngine;
using Photon.Deterministic;
using Quantum;
using Spine.Unity;


[LocalComponent(ComponentTypes.PlayerDeath)]
public class LocalPlayerDeath
{
    public DeathState ApplyedState;
}
