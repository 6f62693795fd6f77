/*
 * Music track asset: clip layers, with looping off and volume 1 by default.
 */
using System;
using UnityEngine;

[Serializable]
public class MusicTrack : ScriptableObject
{
	public AudioClip[] Layers;
	public bool           Loop    = false;
	public float          Volume  = 1f;
}
