/*
 * Serializable fixed-point fade durations for the decoil and dash effects.
 */
using System;
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class AnimationSettings {
        public FP DecoilFadeDuration;
        public FP DashFadeDuration;
    }
}
