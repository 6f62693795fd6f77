/*
 * Steps a countdown forward one call at a time. Either Play method sets the starting step, end
 * text and finish callback, clears the text and activates the object. Each call to EndOfAnimation
 * then plays a sound and shows the next number, then the end text, and on the call after that
 * deactivates the object and invokes the callback. IsPlayingCountdown reports the object's active
 * state.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// Simple countdown that counts down and calls back at the end.
/// </summary>
public class Countdown : MonoBehaviour {
  public TextMeshProUGUI Text;
  public TextMeshProUGUI BackgroundText;
  public AudioSource AudioSource;
  public Animator Animation;

  private Action _onCountdownFinished;

  private int _countdownStep;
  private int _stepDisplayOffset;
  private string _endText;

  public void PlayFightCountdown(Action onCountdownFinished = null) {
    _onCountdownFinished = onCountdownFinished;
    // Cleared so no text from an earlier countdown shows before the first step.
    SetText("");
    gameObject.SetActive(true);
    _countdownStep = 3;
    _stepDisplayOffset = 0;
    _endText = ScriptLocalization.Menu.Fight;
  }

  public void PlayOvertimeCountdown(Action onCountdownFinished = null) {
    _countdownStep = 5;
    _stepDisplayOffset = 0;
    _endText = ScriptLocalization.Menu.Overtime;
    _onCountdownFinished = onCountdownFinished;
    SetText("");
    gameObject.SetActive(true);
  }

  public void StopCountdown() {
    gameObject.SetActive(false);
  }

  public bool IsPlayingCountdown() {
    return gameObject.activeInHierarchy;
  }

  /// <summary>
  /// For a fight countdown starting at 3, successive calls show 3, 2, 1, then the fight text at
  /// step 0, and at step -1 they hide the countdown and run the callback.
  /// </summary>
  public void EndOfAnimation() {
    if (_countdownStep > 0) {
      Game.PlaySound(Game.Assets.AudioSettings.CountdownBase);
      SetText(MathUtil.ToStringCached(_countdownStep + _stepDisplayOffset));
    } else if (_countdownStep == 0) {
      Game.PlaySound(Game.Assets.AudioSettings.CountdownFinal);
      SetText(_endText);
    } else {
      gameObject.SetActive(false);
      _onCountdownFinished?.Invoke();
    }

    _countdownStep--;
  }

  private void SetText(string text) {
      Text.text = text;
      BackgroundText.text = text;
  }
}
