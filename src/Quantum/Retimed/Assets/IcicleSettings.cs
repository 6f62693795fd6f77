/*
 * Serializable default positions for icicle parts; the array starts empty, not null.
 */
using System;
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class IcicleSettings {
        public FPVector2[] DefaultPartPositions = new FPVector2[0];
    }
}
