/*
 * Gives the time left until an aiming enemy's next shot, due 2 after its last one, or -1 when it
 * is not aiming. Example: last shot 5 at time 6.5 gives 0.5.
 */
using Photon.Deterministic;

namespace Quantum.Retimed.Systems {
    public static class EnemyShootingSystem {
        private static readonly FP ShotInterval = 2;

        public static FP NextExpectedShot(EnemyShooting shooting, FP time) =>
            shooting.State == EnemyShootingState.AIM ? shooting.LastShot + ShotInterval - time : -FP._1;
    }
}
