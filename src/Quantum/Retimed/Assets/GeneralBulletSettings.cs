/*
 * Serializable bullet config: a relative velocity and a curve of ripple size over time.
 */
using System;
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class GeneralBulletSettings {
        public FP RelativeVelocity;
        public FPAnimationCurve RippleSizeOverTime;
    }
}
