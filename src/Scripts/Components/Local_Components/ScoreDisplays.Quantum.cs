/*
 * Single-instance list of score displays, each either a single or a team score, with a displayed
 * value and a reference.
 */
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum;
using UnityEngine;




[LocalComponent(LocalComponent.TargetType.Single)]
public class ScoreDisplays
{
    public List<LocalScoreDisplay> Displays = new List<LocalScoreDisplay>();
}

public class LocalScoreDisplay
{
    public ScoreType Type;

    /// <summary>
    /// -1 marks that no score has been displayed yet; this value is not synced.
    /// </summary>
    [ResetValue("-1")]
    [NonSynced]
    public int DisplayedScore;

    public ScoreReference Reference;

    //only used if this is a TeamScore
    public int TeamID;
    public List<EntityRef> Players;

    public enum ScoreType { Single, Team}
}
