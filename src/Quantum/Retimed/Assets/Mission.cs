/*
 * Serializable mission made of an array of phases; Phase has no fields.
 */
using System;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class Mission {
        public Phase[] Phases = new Phase[0];

        [Serializable]
        public struct Phase {
        }
    }
}
