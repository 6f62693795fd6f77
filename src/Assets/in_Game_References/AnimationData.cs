/*
 * Serializable animation entry: clip name, looping, speed (default 1) and offset.
 */
using System;

[Serializable]
public class AnimationData
{
	public string Name;
	public bool Loop;
	public float Speed = 1;
	public float Offset;
}
