/*
 * Spring stiffness, framing margin and aspect ratio used by CameraSystem.
 */
using System;
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class CameraSetting {
        public FP Stiffness = 16;
        public FP Margin = 3;
        /// <summary>
        /// Multiplying by FP._1 first keeps the division in fixed point; integer 16 / 9 would be 1.
        /// </summary>
        public FP AspectRatio = FP._1 * 16 / 9;
    }
}
