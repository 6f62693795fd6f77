/*
 * Offset from a player's shape center straight down by its box Y extent.
 */
using Photon.Deterministic;

namespace Quantum.Retimed.Systems {
    public static class PlayerSystem {
        public static FPVector2 CenterToRoot => new FPVector2(0, -GameSettings.Instance.PlayerSettings.Shape.BoxExtents.Y);
    }
}
