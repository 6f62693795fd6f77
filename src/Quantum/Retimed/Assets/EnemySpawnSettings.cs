/*
 * Serializable fixed-point timing values for enemy capsule spawning.
 */
using System;
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class EnemySpawnSettings {
        public FP CapsuleSpawnDelay;
        public FP CapsuleTravelTime;
    }
}
