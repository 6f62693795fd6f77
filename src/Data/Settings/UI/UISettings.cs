/*
 * ScriptableObject asset that groups UI tuning values: level selection layout, timing and rank
 * colours, end-screen timings, positions and curves, and controller button sprites. The nested
 * structs only hold data and have no behaviour.
 */
using System;
using UnityEngine;

public class UISettings : ScriptableObject
{
    /// <summary>
    /// These are struct fields, so reading one into a local variable copies it, and changing the
    /// copy leaves the asset unchanged.
    /// </summary>
    public LevelSelectionSettings LevelSelection;
    public EndscreenUISettings EndScreen;
    public Sprite[] ControllerButtons;

    /// <summary>
    /// Marked Serializable so that Unity saves this struct's fields inside the asset and shows them
    /// in the inspector.
    /// </summary>
    [Serializable]
    public struct EndscreenUISettings
    {
        public float WinScreenDuration;
        public float FadeToBlack;
        public float StayBlack;
        public float FadeToReplay;
        public float ReplayDuration;
        public float ReplayPeak;

        public float YellowStarDelay;

        public float TeamBackgroundWidthOffset;
        public float TeamScoreHorizontalOffset;
        public float ScoreStartPosition;
        public float ScoreEndPosition;
        public float ScoreExitPosition;
        public float ScoreLeftBaseSize;
        public float ScoreLeftIncrementalSize;
        public float ScoreMovementDuration;
        /// <summary>
        /// AnimationCurve is a class, so copies of this struct still share the same curve object.
        /// </summary>
        public AnimationCurve ScoreMovementEase;
        public float DelayBetweenScoreApearences;

        public float HeadDisplayStartDelay;
        public float HeadDisplayDelay;
        public AnimationCurve HeadDisplayEase;

        public float RoundRankDelay;
        public float RoundRankStartPosition;
        public float RoundRankMinHeight;
        public float RoundRankeMaxHeight;

        public float VictoryMinHeight;
        public float VictoryMaxHeight;
        public float VictoryBOxHeight;
        public float ConfettiDelay;
        public float ConfettiDuration;
        public float FinalPointDistributionDelay;
        public float FinalPointDistributionDuration;
    }

    [Serializable]
    public struct LevelSelectionSettings
    {
        public Vector2 FirstChampionshipLevelPosition;
        public Vector2 ChampionshipLevelOffset;

        public float InitialEnterDelay;
        public float SubsequentEnterDelay;
        public float HoverDelay;

        public float SelectionSwapDelay;

        public float InputActivationDelay;

        public Color ColoredRank;
        public Color GreyRank;

    }
}
