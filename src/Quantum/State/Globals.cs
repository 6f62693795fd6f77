/*
 * Declares the global simulation state that Frame stores once in its unmanaged block. It is
 * grouped into round, time, modifier, camera, wave and selection sections. Because it lives in
 * that block, it is zeroed when the frame is created and covered by the frame checksum. Modifier
 * also maps its four option enums to integer arrays so they can be compared against its defaults.
 */
using Photon.Deterministic;

namespace Quantum
{
    public unsafe partial struct _globals_
    {
        public RoundGlobals Round;
        public TimeGlobals Time;
        public Modifier Modifier;
        public CameraMovement CameraMovement;
        public WaveGlobals ActiveWave;
        public CharacterSelectionGlobals CharacterSelection;
        public LevelSelectionGlobals LevelSelection;
    }

    public partial struct RoundGlobals
    {
        public RoundState State;
        public int KillCap;
        public bool LevelSelection;
    }

    public partial struct TimeGlobals
    {
        public FP Time;
        public FP TimeScale;
        public FP DeltaTime;
    }

    public partial struct WaveGlobals
    {
        public int PhaseIndex;
    }

    public partial struct CharacterSelectionGlobals
    {
        public SelectionState State;
    }

    public partial struct LevelSelectionGlobals
    {
        public ButtonInteraction ButtonInteraction;
        public CursorState Cursor;
        public int CurrentSelection;
        public int CurrentDifficultySelection;
        public int ActiveTeam;
        public bool Banning;
        public int BannedLevels;
        public bool CountdownEnabled;
        public FP Countdown;
    }

    public partial struct Modifier
    {
        /// <summary>
        /// Enabled is true and every option sits at its zero member; this is the baseline IsDefault
        /// compares against.
        /// </summary>
        public static readonly Modifier Default = new Modifier { Enabled = true };
        /// <summary>
        /// The order matches GetIndexedValues, so entry i names value i.
        /// </summary>
        public static readonly string[] IndexedTerms = { "Modifier/InnerWallType", "Modifier/BulletSize", "Modifier/RoundDuration", "Modifier/SlowmotionBubbleSize" };

        public bool Enabled;
        public Modifier_InnerWallType InnerWallType;
        public Modifier_Size BulletSize;
        public Modifier_DefaultOneToTenUnlimited RoundDuration;
        public Modifier_Size SlowmotionBubbleSize;

        /// <summary>
        /// Allocates a new array on each call.
        /// </summary>
        public int[] GetIndexedValues() => new[] { (int)InnerWallType, (int)BulletSize, (int)RoundDuration, (int)SlowmotionBubbleSize };

        /// <summary>
        /// Compares only the four option values and ignores Enabled. For example, BulletSize Tiny
        /// gives 1 against 0 and returns false.
        /// </summary>
        public bool IsDefault()
        {
            int[] values = GetIndexedValues();
            int[] defaults = Default.GetIndexedValues();
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != defaults[i]) return false;
            }
            return true;
        }
    }
}
