/*
 * Keeps each level's best results, keyed by the level's GUID, with three difficulty slots, plus
 * leaderboard highscores, in static dictionaries saved to a binary file. Init loads the file if it
 * exists and then always recomputes unlock status and achievements. UpdateScore records an
 * improvement, rewrites the whole file, and recomputes both. Unlocks and achievements both walk
 * the story chain, which starts at FirstStoryLevel and follows NextStoryLevel.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

using Debug = UnityEngine.Debug;
using Stopwatch = System.Diagnostics.Stopwatch;

public static class SaveData
{
	/// <summary>
	/// Only Score and BestTime are written to the save file; OwnRank and TotalRanks are not stored
	/// by WriteSaveFile.
	/// </summary>
	public struct MissionScore
	{
		public int Score;
		public float BestTime;
		public int OwnRank;
		public int TotalRanks;
	}
	
	/// <summary>
	/// Arrays created by UpdateScore and ReadSaveFile always have three slots, indexed by
	/// difficulty 0 to 2.
	/// </summary>
	public static Dictionary<string, MissionScore[]> LevelScores = new Dictionary<string, MissionScore[]>();
	public static Dictionary<string, int> Leaderboards = new Dictionary<string, int>(); // Leaderboard ids mapped to highscores to check for renewal
	
	/// <summary>
	/// The save file starts with IDENTIFIER and then VERSION; a version of 2 or higher adds the
	/// leaderboard section after the scores.
	/// </summary>
	public const uint IDENTIFIER = 0x45BA28F7;
	public const int VERSION = 2;
	
	/// <summary>
	/// For each level index, the highest playable difficulty, or -1 for a level the story chain has
	/// not reached; refreshed by Init and UpdateScore.
	/// </summary>
	public static int[] UnlockStatus;
	
	public static void Init()
	{
		if (IOUtil.FileExists(FileLocations.SaveDataPath))
		{
			ReadSaveFile();
		}
		UnlockStatus = CalculateUnlockStatus();
		TriggerAchievementsIfNecessary();
	}
	
	/// <summary>
	/// Returns an all-zero score when the level has no entry; a difficulty outside 0 to 2 indexes
	/// past the array.
	/// </summary>
	public static MissionScore GetScore(int levelIndex, int difficulty)
	{
		string guid = Game.Assets.LevelSettings.Levels[levelIndex].GUID;
		if (LevelScores.TryGetValue(guid, out MissionScore[] scores))
		{
			return scores[difficulty];
		}
		return new MissionScore();
	}
	
	public static void UpdateScore(int levelIndex, int difficulty, int score, float time)
	{
		// Scores of zero or less are ignored entirely, so no time is recorded for them.
		if (score <= 0)
		{
			return;
		}
		Debug.Log($"UpdateScore levelIndex: {levelIndex}, difficulty {difficulty} score {score} time {time}");
		string guid = Game.Assets.LevelSettings.Levels[levelIndex].GUID;
		if (!LevelScores.TryGetValue(guid, out MissionScore[] scores))
		{
			scores = new MissionScore[3];
			LevelScores[guid] = scores;
		}
		MissionScore oldScore = scores[difficulty];
		// Best score and best time are tracked separately. For example, old {2, 90} with score 3
		// and time 100 becomes {3, 90}, and old {3, 90} with score 2 and time 80 becomes {3, 80}.
		if (oldScore.Score < score || oldScore.BestTime > time)
		{
			// A slot's first positive score always takes its time; otherwise the default BestTime
			// of 0 could never be beaten.
			if (oldScore.BestTime > time || oldScore.Score == 0)
			{
				oldScore.BestTime = time;
			}
			if (oldScore.Score < score)
			{
				oldScore.Score = score;
			}
			scores[difficulty] = oldScore;
			WriteSaveFile();
			//Update the cached progression values:
			UnlockStatus = CalculateUnlockStatus();
			TriggerAchievementsIfNecessary();
		}
	}
	
	/// <summary>
	/// Each level in the chain gets the index of its first difficulty with no positive score, or
	/// the last index if all are cleared. For example, scores [2, 0, 0] give 1, and [2, 3, 1] give
	/// 2. The first level with no entry is set to 0 and ends the walk, so later levels stay -1.
	/// </summary>
	public static int[] CalculateUnlockStatus()
	{
		LevelInfo[] levels = Game.Assets.LevelSettings.Levels;
		int[] unlockedDifficultyForLevel = ArrayUtil.CreateMinusOneArray(Game.MAX_LEVEL_COUNT);
		int currentLevel = Game.Assets.LevelSettings.FirstStoryLevel;
		while (true)
		{
			int unlockedDifficulty = -1;
			if (LevelScores.TryGetValue(levels[currentLevel].GUID, out MissionScore[] scores))
			{
				for (int i = 0; i < scores.Length; i++)
				{
					unlockedDifficulty = i;
					if (scores[i].Score <= 0)
						break;
				}
			}
			if (unlockedDifficulty == -1)
			{
				unlockedDifficultyForLevel[currentLevel] = 0;
				return unlockedDifficultyForLevel;
			}
			// Reaching a level that already has a value means the chain loops, so the walk stops
			// with what has been filled so far.
			if (unlockedDifficultyForLevel[currentLevel] != -1)
			{
				Debug.LogError("Singleplayer unlock row is circular");
				return unlockedDifficultyForLevel;
			}
			unlockedDifficultyForLevel[currentLevel] = unlockedDifficulty;
			int next = levels[currentLevel].NextStoryLevel;
			// The walk also ends where the chain ends or leaves story-mode levels.
			if (next == -1 || !levels[next].StoryModeMap)
				return unlockedDifficultyForLevel;
			currentLevel = next;
		}
	}
	
	/// <summary>
	/// Walks the same story chain, setting per-level achievements and gathering totals. The
	/// all-cleared flags and the star thresholds are applied after the loop, and ApplyStats is
	/// called once at the end.
	/// </summary>
	public static void TriggerAchievementsIfNecessary()
	{
		LevelInfo[] levels = Game.Assets.LevelSettings.Levels;
		int currentLevel = Game.Assets.LevelSettings.FirstStoryLevel;
		
		bool allClearedRookie = true;
		bool allClearedPro = true;
		bool allClearedBulletMaster = true;
		int totalStarCount = 0;
		int totalLevelCount = 0;

		while (currentLevel != -1 && levels[currentLevel].StoryModeMap)
		{
			LevelInfo level = levels[currentLevel];
			if (LevelScores.TryGetValue(level.GUID, out MissionScore[] scores))
			{
				if (scores[0].Score > 0)
				{
					SteamStatsWrapper.SetAchievement("WIN_ROOCKY");
				}
				if (scores[1].Score > 0)
				{
					SteamStatsWrapper.SetAchievement("WIN_PRO");
				}
				if (scores[2].Score > 0)
				{
					SteamStatsWrapper.SetAchievement("WIN_BULLETMASTER");
				}
				if (scores[1].Score >= 3)
				{
					SteamStatsWrapper.SetAchievement("WIN_THREE_STAR_PRO");
				}
				if (scores[2].Score >= 3)
				{
					SteamStatsWrapper.SetAchievement("WIN_THREE_STAR_BULLETMASTER");
				}
				allClearedRookie &= scores[0].Score > 0;
				allClearedPro &= scores[1].Score > 0;
				allClearedBulletMaster &= scores[2].Score > 0;
				
				// Sums all three slots; for example 3 + 3 + 3 = 9 meets the all-stars check below.
				int levelScore = scores[0].Score + scores[1].Score + scores[2].Score;
				totalStarCount += levelScore;
				if (scores[2].Score > 0)
				{
					SteamStatsWrapper.SetAchievement("WIN_" + level.AchievementKey + "_BULLETMASTER");
					if (scores[2].BestTime <= 120)
					{
						SteamStatsWrapper.SetAchievement("FINISH_" + level.AchievementKey + "_FAST");
					}
				}
				if (levelScore >= 9)
				{
					SteamStatsWrapper.SetAchievement("WIN_ALL_STARS_" + level.AchievementKey);
				}
			}
			else
			{
				// A level with no entry counts as uncleared on every difficulty.
				allClearedRookie = false;
				allClearedPro = false;
				allClearedBulletMaster = false;
			}
			totalLevelCount++;
			currentLevel = level.NextStoryLevel;
		}

		if (allClearedRookie)
		{
			SteamStatsWrapper.SetAchievement("WIN_ALL_LEVELS_ROOKIE");
		}
		if (allClearedPro)
		{
			SteamStatsWrapper.SetAchievement("WIN_ALL_LEVELS_PRO");
		}
		if (allClearedBulletMaster)
		{
			SteamStatsWrapper.SetAchievement("WIN_ALL_LEVELS_BULLETMASTER");
		}

		if (totalStarCount >= 20)
		{
			SteamStatsWrapper.SetAchievement("STARS_0");
		}
		if (totalStarCount >= 30)
		{
			SteamStatsWrapper.SetAchievement("STARS_1");
		}
		if (totalStarCount >= 40)
		{
			SteamStatsWrapper.SetAchievement("STARS_2");
		}
		// Needs an average of 9 per story level; for example, 5 levels need 45. With no story
		// levels the threshold is 0.
		if (totalStarCount >= totalLevelCount * 9)
		{
			SteamStatsWrapper.SetAchievement("STARS_3");
		}
		SteamStatsWrapper.ApplyStats();
	}
	
	/// <summary>
	/// Layout: identifier, version, then the level count and for each level its GUID string, slot
	/// count and (int Score, float BestTime) pairs; then the leaderboard count and (string id, int
	/// value) pairs. The bytes are built in memory and written in one call.
	/// </summary>
	public static void WriteSaveFile()
	{
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(IDENTIFIER);
			writer.Write(VERSION);
			
			writer.Write(LevelScores.Count);
			foreach (var kvp in LevelScores)
			{
				writer.Write(kvp.Key);
				writer.Write(kvp.Value.Length);
				for (int i = 0; i < kvp.Value.Length; i++)
				{
					var missionScore = kvp.Value[i];
					writer.Write(missionScore.Score);
					writer.Write(missionScore.BestTime);
				}
			}
			
			writer.Write(Leaderboards.Count);
			foreach (var kvp in Leaderboards)
			{
				writer.Write(kvp.Key);
				writer.Write(kvp.Value);
			}
			
			IOUtil.TryWriteAllBytes(FileLocations.SaveDataPath, stream.ToArray());
		}
	}
	
	public static void ReadSaveFile()
	{
		byte[] bytes;
		if (FileHandle.TryReadAllBytes(out bytes, FileLocations.SaveDataPath))
		{
			using (MemoryStream byteStream = new MemoryStream(bytes))
			{
				BinaryReader reader = new BinaryReader(byteStream);
				// Scores are cleared before the identifier check, so a file with the wrong
				// identifier leaves no scores loaded, while Leaderboards is left as it was.
				LevelScores.Clear();
				uint identifier = reader.ReadUInt32();
				if (identifier == IDENTIFIER)
				{
					int version = reader.ReadInt32();
					
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						string key = reader.ReadString();
						
						// Always three slots. Any extra pairs are still read, so the reader stays
						// aligned, and then dropped; missing pairs stay zero.
						MissionScore[] scores = new SaveData.MissionScore[3];
						int scoreCount = reader.ReadInt32();
						for (int j = 0; j < scoreCount; j++)
						{
							MissionScore score = new SaveData.MissionScore()
							{
								Score = reader.ReadInt32(),
								BestTime = reader.ReadSingle()
							};
							if (j < scores.Length)
							{
								scores[j] = score;
							}
						}
						
						LevelScores[key] = scores;
					}
					// Files older than version 2 end after the scores and have no leaderboard
					// section.
					if (version >= 2)
					{
						Leaderboards.Clear();
						int leaderboardCount = reader.ReadInt32();
						for (int i = 0; i < leaderboardCount; i++)
						{
							string key = reader.ReadString();
							
							int value = reader.ReadInt32();
							
							Leaderboards[key] = value;
						}
					}
				}
			}
		}
	}
}
