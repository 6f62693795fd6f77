/*
 * Serializable ammunition config: a respawn duration that defaults to 10, plus open and idle
 * animations.
 */
using System;
using Photon.Deterministic;

[Serializable]
public class AmmunitionSettings {
    public FP RespawnDuration = 10;
    public AnimationData OpenAnimation;
    public AnimationData IdleAnimation;
}
