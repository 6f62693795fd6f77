/*
 * Serializable list of levels plus the index of the first story level.
 */
using System;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class LevelSettings {
        public int FirstStoryLevel;
        public Level[] Levels = new Level[0];
    }
}
