/*
 * Moves a float between From and To by caller-supplied times, remembering progress and time at the
 * last direction change; progress is clamped to 0–1 and eased by the curve if it has keys.
 */
using UnityEngine;

namespace MSLib
{
  public class Tween
  {
    public TweenSettings Settings;
    public float From;
    public float To;
    float _startTime;
    float _startProgress;
    bool _forward;

    public static Tween CreateStopedTween(TweenSettings settings, float from = 0f, float to = 1f)
    {
      // An infinitely past start time clamps progress to 0 while not forward, so the tween rests
      // at From until SetDirection(true, t).
      return new Tween { Settings = settings, From = from, To = to, _startTime = float.NegativeInfinity };
    }

    public void Reset()
    {
      _forward = false;
      _startProgress = 0f;
      _startTime = float.NegativeInfinity;
    }

    public void SetDirection(bool forward, float time)
    {
      if (forward == _forward)
        return;
      // Capturing progress lets a reversal resume mid-run: with Duration 0.3, reversing 0.15 s
      // after starting forward begins back from 0.5 and reaches 0 another 0.15 s later.
      _startProgress = Progress(time);
      _startTime = time;
      _forward = forward;
    }

    public bool IsRunning()
    {
      float progress = Progress(Time.time);
      return _forward ? progress < 1f : progress > 0f;
    }

    public float GetValue(float time)
    {
      float progress = Progress(time);
      float eased = Settings.Curve != null && Settings.Curve.length > 0 ? Settings.Curve.Evaluate(progress) : progress;
      return Mathf.LerpUnclamped(From, To, eased);
    }

    float Progress(float time)
    {
      // A zero or negative duration jumps straight to the end of the current direction.
      float elapsed = Settings.Duration > 0f ? (time - _startTime) / Settings.Duration : 1f;
      return Mathf.Clamp01(_forward ? _startProgress + elapsed : _startProgress - elapsed);
    }
  }
}
