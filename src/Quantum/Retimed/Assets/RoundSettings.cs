/*
 * Mutable match configuration with derived flags for story mode, online play, slot count and
 * subskin selection. Serialize runs one field sequence for both writing and reading a BitStream,
 * so a new field must be added at the same place for both directions. IsEqual serializes both
 * settings into byte buffers through ToBytes and compares the bytes actually used, so every
 * serialized field takes part in equality.
 */
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    public class RoundSettings {
        public LevelMode LevelMode;
        public TeamMode TeamMode;
        public RoundMode RoundMode;
        public bool OnlineMatchmaking;
        public bool SearchingForOnlineMatchmaking;
        public bool TournamentRules;
        public int BOxTargetRoundWins;
        public int StoryModeDifficulty;
        public int LevelIndex;
        public int NumberOfRoundsPlayed;
        public bool StationaryCam;
        public bool CharacterSelection;
        public bool RoundTimer;
        public FP RoundTimerLength;
        public bool Editor;
        public bool FollowFirstPlayer;
        public bool IsDemo;
        public bool ShowUI;
        public bool RandomInput;
        public bool AutoRestart;
        public Modifier Modifiers;
        public Season CurrentSeason;
        public int[] LevelUnlockStatus = new int[0];
        /// <summary>
        /// Scores are serialized element by element and the 7x5 shape itself is not written, so
        /// both ends need the same dimensions.
        /// </summary>
        public int[,] RoundScores = new int[7, 5];
        public int[] PlayedLevels = new int[6];
        public int[] BannedAndSelectedLevels = new int[10];

        /// <summary>
        /// True for the Story level mode or for either story round mode.
        /// </summary>
        public bool StoryMode => LevelMode == LevelMode.Story || RoundMode == RoundMode.Story || RoundMode == RoundMode.StoryPreparation;
        public bool Online => OnlineMatchmaking || LevelMode == LevelMode.Online;
        /// <summary>
        /// Online Best-of allows 2 slots, other online modes 4, and offline play 5.
        /// </summary>
        public int MaxSlots => OnlineMatchmaking ? (RoundMode == RoundMode.BestOf ? 2 : 4) : 5;
        public bool AllowSubskinSelection => TeamMode == TeamMode.None;

        public void Serialize(BitStream stream) {
            // The enums pass through byte and int locals because a ref argument needs the exact
            // stream type. Copying back afterwards stores what the stream produced, which is how
            // reading fills the enums.
            byte levelMode = (byte)LevelMode, teamMode = (byte)TeamMode, roundMode = (byte)RoundMode;
            int season = (int)CurrentSeason;
            stream.Serialize(ref levelMode);
            stream.Serialize(ref teamMode);
            stream.Serialize(ref roundMode);
            stream.Serialize(ref season);
            LevelMode = (LevelMode)levelMode;
            TeamMode = (TeamMode)teamMode;
            RoundMode = (RoundMode)roundMode;
            CurrentSeason = (Season)season;
            stream.Serialize(ref OnlineMatchmaking);
            stream.Serialize(ref SearchingForOnlineMatchmaking);
            stream.Serialize(ref TournamentRules);
            stream.Serialize(ref BOxTargetRoundWins);
            stream.Serialize(ref StoryModeDifficulty);
            stream.Serialize(ref LevelIndex);
            stream.Serialize(ref NumberOfRoundsPlayed);
            stream.Serialize(ref StationaryCam);
            stream.Serialize(ref CharacterSelection);
            stream.Serialize(ref RoundTimer);
            stream.Serialize(ref RoundTimerLength);
            stream.Serialize(ref Editor);
            stream.Serialize(ref FollowFirstPlayer);
            stream.Serialize(ref IsDemo);
            stream.Serialize(ref ShowUI);
            stream.Serialize(ref RandomInput);
            stream.Serialize(ref AutoRestart);
            Modifiers.Serialize(stream);
            stream.Serialize(ref LevelUnlockStatus);
            stream.Serialize(ref PlayedLevels);
            stream.Serialize(ref BannedAndSelectedLevels);
            // Row-major order: [0,0] through [0,4], then [1,0], for 35 ints in all.
            for (int i = 0; i < RoundScores.GetLength(0); i++) {
                for (int j = 0; j < RoundScores.GetLength(1); j++) {
                    stream.Serialize(ref RoundScores[i, j]);
                }
            }
        }

        public bool IsEqual(RoundSettings other) {
            if (other == null) {
                return false;
            }
            // Each side is serialized into its own fresh 4096-byte buffer, and only the first
            // length bytes are compared.
            byte[] own = ToBytes(out int ownLength);
            byte[] others = other.ToBytes(out int otherLength);
            return ownLength == otherLength && System.MemoryExtensions.SequenceEqual(new System.ReadOnlySpan<byte>(own, 0, ownLength), new System.ReadOnlySpan<byte>(others, 0, otherLength));
        }

        /// <summary>
        /// Human-readable summary of a subset of the fields; a null PlayedLevels prints as empty
        /// brackets.
        /// </summary>
        public string Debug_String() =>
            $"LevelMode: {LevelMode}, TeamMode: {TeamMode}, RoundMode: {RoundMode}, LevelIndex: {LevelIndex}, OnlineMatchmaking: {OnlineMatchmaking}, " +
            $"TournamentRules: {TournamentRules}, BOxTargetRoundWins: {BOxTargetRoundWins}, StoryModeDifficulty: {StoryModeDifficulty}, " +
            $"NumberOfRoundsPlayed: {NumberOfRoundsPlayed}, StationaryCam: {StationaryCam}, CharacterSelection: {CharacterSelection}, " +
            $"RoundTimer: {RoundTimer} ({RoundTimerLength.AsFloat}), Season: {CurrentSeason}, PlayedLevels: [{string.Join(",", PlayedLevels ?? new int[0])}]";

        private byte[] ToBytes(out int length) {
            byte[] data = new byte[4096];
            BitStream stream = new BitStream(data) {Writing = true};
            Serialize(stream);
            // Rounds the bit position up to whole bytes: 13 bits give (13 + 7) / 8 = 2.
            length = (stream.Position + 7) / 8;
            return data;
        }
    }
}
