/*
 * Serializable level entry holding a story-mode flag and its missions, which are empty by default.
 */
using System;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class Level {
        public bool StoryModeMap;
        public Mission[] Missions = new Mission[0];
    }
}
