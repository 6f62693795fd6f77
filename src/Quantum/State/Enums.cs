/*
 * Declares the byte-sized state and option enums used by the simulation, its UI and its events.
 * Several of them are stored in the frame's global block, such as the round, selection, cursor and
 * modifier values. Their numeric values therefore become part of frame memory and the checksum,
 * and reordering or inserting members changes those values.
 */
namespace Quantum
{
    /// <summary>
    /// RoundRunning and Started are aliases of Running (value 2), so they compare equal to it and
    /// ToString may print any of the three names. Transition continues at 3.
    /// </summary>
    public enum RoundState : byte
    {
        AllPlayersReady,
        IntroTextActive,
        Running,
        RoundRunning = Running,
        Started = Running,
        Transition,
        TransitionGameOver,
        OutroActive,
        LevelOver,
        CharacterSelection
    }

    public enum DeathState : byte
    {
        Alive,
        BornTwo,
        BornOne,
        Retired,
        Dying,
        Dead
    }

    public enum IcicleState : byte
    {
        IceCrystal,
        HangGrowth,
        Hanging,
        Falling,
        Destroyed
    }

    public enum CharacterAnimationType : byte
    {
        Idle,
        Run,
        Jump,
        Fall,
        Sliding,
        Dash,
        Duck,
        Shoot,
        Death
    }

    public enum MovementMode : byte
    {
        Raycast,
        RaycastSlide,
        Dash
    }

    public enum WalkerState : byte
    {
        Walking,
        Jumping,
        Charging
    }

    public enum JumperState : byte
    {
        IDLE,
        JUMPING
    }

    public enum EnemyShootingState : byte
    {
        IDLE,
        AIM,
        COOLDOWN
    }

    public enum SelectionState : byte
    {
        Selecting,
        AllReady,
        Destroying
    }

    public enum CharacterSelectionState : byte
    {
        WaitingForSelection,
        NameEntry,
        TeamSelection,
        Selected,
        Ready,
        Destroying
    }

    public enum CursorState : byte
    {
        Idle,
        Press,
        Click
    }

    public enum ButtonInteraction : byte
    {
        Level,
        Gameplay
    }

    public enum PauseType : byte
    {
        PauseOverlay,
        Resume,
        UnPause
    }

    /// <summary>
    /// Carried by EventShowIngameMessage together with a team ID.
    /// </summary>
    public enum EIngameMessage : byte
    {
        NewWave,
        TeamWonSetPoint
    }

    /// <summary>
    /// Carried by EventSetAchievement together with the player it applies to.
    /// </summary>
    public enum AchievementType : byte
    {
        SixShotsSixKills,
        Airborn1,
        Airborn2,
        LongSlowMotion,
        OldBullet
    }

    /// <summary>
    /// Carried by EventIncreaseStat with a player and a fixed-point increment.
    /// </summary>
    public enum StatType : byte
    {
        EnemiesKilled,
        DuckBombDestroyed,
        Dashed,
        AmmunitionCollected,
        Killed,
        SlomotionDuration,
        Deaths
    }

    /// <summary>
    /// Carried by EventOnNewChatEntry together with the sending player.
    /// </summary>
    public enum ChatType : byte
    {
        Hello,
        GoodLuck,
        HaveFun,
        Bye,
        Nice,
        Wow,
        Oops,
        Sorry,
        Haha,
        TooEasy,
        Revenge,
        GoodGame
    }

    public enum ParticleType : byte
    {
        Default,
        MuzzleFlash
    }

    /// <summary>
    /// Each member's value equals the number in its name, from Zero = 0 to Eleven = 11.
    /// Modifier.Default leaves RoundDuration at Zero.
    /// </summary>
    public enum Modifier_DefaultOneToTenUnlimited : byte
    {
        Zero,
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Ten,
        Eleven
    }

    /// <summary>
    /// Default is 0, the value Modifier.Default holds and IsDefault treats as unchanged;
    /// Modifier_InnerWallType follows the same rule.
    /// </summary>
    public enum Modifier_Size : byte
    {
        Default,
        Tiny,
        Small,
        Large,
        Huge
    }

    public enum Modifier_InnerWallType : byte
    {
        Default,
        None,
        Solid,
        Bouncy
    }
}
