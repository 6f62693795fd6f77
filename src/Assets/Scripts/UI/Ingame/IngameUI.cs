/*
 * Holds the in-game HUD references; ClaimScore hands out score panels in array order and wraps
 * back to the first, so extra claimants share panels.
 */
using TMPro;
using UnityEngine;

public class IngameUI : MonoBehaviour
{
  public Canvas Canvas;

  public Countdown StartCountdown;
  public Countdown OvertimeCountdown;

  public ScoreReference[] Scores;

  public TextMeshProUGUI RoundCapText;
  public TextMeshProUGUI WaveCountText;

  public GameObject ModifierRoot;
  public TextMeshProUGUI BulletSpeedText;
  public TextMeshProUGUI AmmunitionRespawnDurationText;

  public GameObject RoundTimer;
  public GameObject RoundTimerTextRoot;
  public TextMeshProUGUI RoundTimerText;
  public GameObject Overtime;

  public RectTransform MessageRoot;
  public MultiText MessageText;

  /// <summary>
  /// The index of the next panel to hand out; with an empty Scores array, ClaimScore throws.
  /// </summary>
  private int _claimedScores;

  public ScoreReference ClaimScore()
  {
    var score = Scores[_claimedScores];
    _claimedScores = (_claimedScores + 1) % Scores.Length;
    return score;
  }
}
