/*
 * Local player animation data: the applied animation type and direction, landing times in
 * deterministic FP, and a ghost cap of 30.
 */
using UnityEngine;
using Photon.Deterministic;
using Quantum;
using Spine.Unity;


[LocalComponent(ComponentTypes.PlayerAnimation)]
public class LocalPlayerAnimation
{
    public const int MAX_GHOST_COUNT = 30;

    public CharacterAnimationType AppliedAnimation;
    public bool AppliedDirection;

    public FP landDuration;
    public FP landTime;
}
