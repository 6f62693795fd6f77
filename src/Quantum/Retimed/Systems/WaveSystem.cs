/*
 * Picks the current level's mission by story difficulty, clamped to the valid range; for example,
 * 3 missions at difficulty 5 give index 2.
 */
namespace Quantum.Retimed.Systems {
    using Quantum.Retimed.Assets;

    public static class WaveSystem {
        public static Mission CurrentMission(RoundSettings settings) {
            Mission[] missions = GameSettings.Instance.LevelSettings.Levels[settings.LevelIndex].Missions;
            return missions[System.Math.Max(0, System.Math.Min(settings.StoryModeDifficulty, missions.Length - 1))];
        }
    }
}
