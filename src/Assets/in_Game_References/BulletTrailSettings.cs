/*
 * Serializable bullet trail setting holding only the trail alpha.
 */
using System;

[Serializable]
public class BulletTrailSettings
{
	public float TrailAlpha;
}
