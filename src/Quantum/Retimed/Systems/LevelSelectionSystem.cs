/*
 * Decides whether a level index is active under the given round settings, and whether it is
 * locked.
 */
namespace Quantum.Retimed.Systems {
    using Quantum.Retimed.Assets;

    public static class LevelSelectionSystem {
        public static bool IsLevelActive(RoundSettings settings, int levelIndex) {
            Level[] levels = GameSettings.Instance.LevelSettings.Levels;
            if (levelIndex < 0 || levelIndex >= levels.Length) {
                return false;
            }
            // Championship looks only at the first three PlayedLevels entries and ignores the
            // story flag. Other modes need the level's story flag to match the round's.
            if (settings.RoundMode == RoundMode.Championship) {
                return System.Array.IndexOf(settings.PlayedLevels, levelIndex, 0, System.Math.Min(3, settings.PlayedLevels.Length)) >= 0;
            }
            return levels[levelIndex].StoryModeMap == settings.StoryMode;
        }

        /// <summary>
        /// A level is locked only in story mode; for example, unlock status 1 with difficulty 2 is
        /// locked.
        /// </summary>
        public static bool IsLevelLocked(RoundSettings settings, int levelIndex, int unlockStatus) =>
            settings.StoryMode && unlockStatus < settings.StoryModeDifficulty;
    }
}
