/*
 * Serializable camera setting holding only the maximum 2D bounds.
 */
using System;

[Serializable]
public class CameraBoundsSetting
{
	public Bounds2D MaxBounds;
}
