/*
 * Serializable grass sway tuning: frequency, intensity limits, recovery time, player ranges, angle
 * curve.
 */
using System;
using UnityEngine;

[Serializable]
public class GrassSettings
{
	public float Frequency;
	public float Intensity;
	public float MaxIntensity;
	public float RecoverDuration;
	public float PlayerEffectRangeX;
	public float PlayerEffectRangeY;
	public AnimationCurve GrassAngle;
}
