/*
 * Holds the options for one round, references to a replay reader or writer, and per-round scores,
 * and serializes the persisted subset to and from a Buffer. Read and Write must visit the same
 * fields in the same order and widths, because a replay file stores them back to back after its
 * header.
 */
using System.Collections.Generic;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
namespace DepricatedRetimed {
    public class RoundSettings {
        public LevelMode LevelMode;
        public TeamMode TeamMode;
        public RoundMode RoundMode;
        public bool TournamentRules;

        public int BOxTargetRoundWins;
        public int LevelIndex;
        public int AmmunitionRespawnTime;
        public int KillCap;
        public bool StationaryCam;

        public List<PlayerSetting> PlayerSettings;

        /// <summary>
        /// Seven rows by five columns of scores, written as 35 int32 values row by row.
        /// </summary>
        public int[,] RoundScores = new int[7, 5];

        public int[] PlayedLevels = new int[6];
        public int[] BanedAndSelectedLevels = new int[10];

        public ReplayReader ReplayReader;
        public ReplayWriter ReplayWriter;
        public bool ResetOnKill;

        public bool RandomInput;
        public bool AutoRestart;
        public bool SkippUI;
        public bool AutoSkippLoadinscreen;
        public int NumberOfRoundsPlayed;
        /// <summary>
        /// Byte space reserved for these settings in a replay file. ReplayReader uses it to size
        /// its first read.
        /// </summary>
        public const int SAVE_SIZE = 150;

        /// <summary>
        /// Also copies the camera and restart-on-kill flags from that level's asset entry, so index
        /// must be valid for the level list.
        /// </summary>
        public void SetLevelIndex(int index) {
            LevelIndex = index;
            var levelInfo = Game.Assets.LevelSettings.Levels[index];
            StationaryCam = levelInfo.StationaryCam;
            ResetOnKill = levelInfo.RestartOnKill;
        }

        /// <summary>
        /// Enum and counter fields are stored as single bytes, so values above 255 do not survive a
        /// Write and Read. Fills the existing object passed by reference and leaves PlayerSettings
        /// and other unlisted fields unchanged.
        /// </summary>
        public static void Read(Buffer buffer, ref RoundSettings settings) {
            settings.LevelMode = (LevelMode)buffer.ReadByte();
            settings.TeamMode = (TeamMode)buffer.ReadByte();
            settings.RoundMode = (RoundMode)buffer.ReadByte();
            settings.TournamentRules = buffer.ReadBoolean();
            settings.BOxTargetRoundWins = buffer.ReadByte();
            settings.LevelIndex = buffer.ReadByte();
            settings.AmmunitionRespawnTime = buffer.ReadByte();
            settings.KillCap = buffer.ReadByte();
            settings.StationaryCam = buffer.ReadBoolean();
            settings.NumberOfRoundsPlayed = buffer.ReadByte();
            for (int i = 0; i < settings.RoundScores.GetLength(0); i++) {
                for (int j = 0; j < settings.RoundScores.GetLength(1); j++) {
                    settings.RoundScores[i, j] = buffer.ReadInt32();
                }
            }
        }

        public static void Write(Buffer buffer, RoundSettings settings) {
            buffer.WriteByte((byte)settings.LevelMode);
            buffer.WriteByte((byte)settings.TeamMode);
            buffer.WriteByte((byte)settings.RoundMode);
            buffer.WriteBoolean(settings.TournamentRules);
            buffer.WriteByte((byte)settings.BOxTargetRoundWins);
            buffer.WriteByte((byte)settings.LevelIndex);
            buffer.WriteByte((byte)settings.AmmunitionRespawnTime);
            buffer.WriteByte((byte)settings.KillCap);
            buffer.WriteBoolean(settings.StationaryCam);
            buffer.WriteByte((byte)settings.NumberOfRoundsPlayed);
            for (int i = 0; i < settings.RoundScores.GetLength(0); i++) {
                for (int j = 0; j < settings.RoundScores.GetLength(1); j++) {
                    buffer.WriteInt32(settings.RoundScores[i, j]);
                }
            }
        }
    }
}
