/*
 * Serializable player collision shape and fire rate, which defaults to 2 shots per second.
 */
using System;
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class PlayerSettings {
        public Shape2DConfig Shape = new Shape2DConfig();
        public FP ShotsPerSecond = 2;
    }
}
