/*
 * Serializable player input thresholds, mouse aim distance and the aim cross offset.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerInputSettings
{
	public float HorizontalInputThreshold;
	public float AimInputThreshold;
	public float DuckingThreshold;
	public float MouseAimDistance;
	public Vector2 AimCrossOffset;
}
