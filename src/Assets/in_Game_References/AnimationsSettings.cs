/*
 * Serializable animation tuning: gate, exit-arrow and slow-motion sphere tweens, walker speeds,
 * and min/max slide speed, volume and pitch.
 */
using System;
using MSLib;

[Serializable]
public class AnimationsSettings
{
	public TweenSettings GateTween;
	public TweenSettings ExitArrow;
	public TweenSettings SlomotionSphere;
	public float WalkerWalkSpeed;
	public float WalkerRunSpeed;
	public float MinSlideSpeed;
	public float MaxSlideSpeed;
	public float MinSlideVolume;
	public float MaxSlideVolume;
	public float MinSlidePitch;
	public float MaxSlidePitch;
}
