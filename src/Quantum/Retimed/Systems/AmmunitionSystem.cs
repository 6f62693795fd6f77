/*
 * Exposes the configured ammunition respawn duration from GameSettings.Instance.
 */
using Photon.Deterministic;

namespace Quantum.Retimed.Systems {
    public static class AmmunitionSystem {
        public static FP AmmunitionSpawnDuration(Frame f) => GameSettings.Instance.AmmunitionSettings.RespawnDuration;
    }
}
