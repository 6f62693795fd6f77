/*
 * Serializable icicle timing: respawn and laying durations, plus destroy force.
 */
using System;

[Serializable]
public class IcicleTimingSettings
{
	public float RespawnDuration;
	public float LayingDuration;
	public float DestroyForce;
}
