/*
 * Runs the game with Steam on through the SteamOn base and checks what the stats wrapper sends to
 * SteamUserStats. The first test covers the VERSION stat, the XP leaderboard score shown in the
 * experience text, an achievement unlocked by a saved score, and achievement and stat events
 * raised from a running Versus match. The second counts UserStatsStored_t callbacks to check when
 * increments store stats. Dispose deletes the save file and clears the level scores, so saved
 * progress does not reach the next test.
 */
using System.IO;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using Steamworks;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class SteamStatsTests : SteamOn
	{
		public override void Dispose()
		{
			base.Dispose();
			File.Delete(FileLocations.SaveDataPath);
			SaveData.LevelScores.Clear();
		}

		/// <summary>
		/// Counts as achieved only when the call succeeds and the flag is set; a failed call reads
		/// as not achieved.
		/// </summary>
		static bool Achieved(string name) => SteamUserStats.GetAchievement(name, out bool achieved) && achieved;

		[Fact]
		public void StatsAchievementsFromSaveDataAndMatchEventsAndTheXpLeaderboardReachSteam()
		{
			Assert.True(SteamUserStats.GetStat("VERSION", out int version));
			Assert.Equal(SteamWrapper.VERSION, version);
			Experience experience = Game.Current.References.Experience;
			Assert.Equal("0", experience.LevelText.text);
			SteamStatsWrapper.XPLeaderboard.ChangeLeaderboardScore(120);
			GameRun.Frames(2);
			Assert.Equal("120", experience.LevelText.text);
			Assert.Equal("", experience.ChangeText.text);

			// A saved score on the first story level must unlock WIN_ROOCKY but not WIN_PRO.
			SaveData.UpdateScore(Game.Assets.LevelSettings.FirstStoryLevel, 0, 1, 200f);
			Assert.True(Achieved("WIN_ROOCKY"));
			Assert.False(Achieved("WIN_PRO"));

			// A local player is added and a Versus match is started; after 30 frames the Quantum
			// game is taken from the level so events can be raised on it.
			Game.Current.LocalPlayers.Add(new PlayerStartSetting { DeviceIndex = 4, BaseSkinID = 1, ColorID = 1 });
			Game.Current.PlayRoundSettings.LevelMode = LevelMode.Versus;
			Game.ChangeMainGameState(EGameState.Play);
			GameRun.Frames(30);
			IDeterministicGame game = Game.Current.References.Play.Level.World.QuantumGame;
			// Both events are raised with PlayerRef.None and must still reach Steam. The FP
			// increment of 3 shows up as an integer DASH_COUNT of 3.
			new EventSetAchievement { Player = PlayerRef.None, Type = AchievementType.OldBullet }.Raise(game);
			new EventIncreaseStat { Player = PlayerRef.None, Stat = StatType.Dashed, Increment = FP._3 }.Raise(game);
			Assert.True(Achieved("OLD_BULLET"));
			Assert.True(SteamUserStats.GetStat("DASH_COUNT", out int dashes));
			Assert.Equal(3, dashes);
			Assert.Equal(0, UnityEngine.Engine.ExceptionCount);
		}

		[Fact]
		public void IncrementsStoreTheStatsOnlyWhenTheyCrossAMilestone()
		{
			int stored = 0;
			Callback<UserStatsStored_t>.Create(_ => stored++);
			// Each increment is followed by one frame so that UserStatsStored_t callbacks are
			// delivered before stored is checked.
			void Increment(int value, bool apply = true)
			{
				SteamStatsWrapper.IncrementStat("KILL_COUNT", value, apply);
				GameRun.Frames(1);
			}

			// Traced totals: 2 stores nothing, then 3 stores once, then 4 and 104 store one more
			// time. Adding 400 with apply false brings the total to 504 with no store.
			Increment(2);
			Assert.Equal(0, stored);
			Increment(1);
			Assert.Equal(1, stored);
			Increment(1);
			Increment(100);
			Assert.Equal(2, stored);
			Increment(400, false);
			Assert.Equal(2, stored);
			Assert.True(SteamUserStats.GetStat("KILL_COUNT", out int kills));
			Assert.Equal(504, kills);

			// Two float increments totalling 3.0 trigger a third store.
			SteamStatsWrapper.IncrementStat("TOTAL_SLOWMOTION_DURATION", 2.5f);
			SteamStatsWrapper.IncrementStat("TOTAL_SLOWMOTION_DURATION", 0.5f);
			GameRun.Frames(1);
			Assert.Equal(3, stored);
		}
	}
}
