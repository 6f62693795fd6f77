/*
 * Serializable tween length in seconds and optional easing curve, read by Tween.
 */
using System;
using UnityEngine;

namespace MSLib
{
  [Serializable]
  public class TweenSettings
  {
    public float Duration = 0.3f;
    public AnimationCurve Curve;
  }
}
