/*
 * Serializable particle effect settings class that has no fields.
 */
using System;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class ParticleEffectSettings {
    }
}
