/*
 * Asset holding a sound effect's clips, volume and pitch ranges, and mixer group.
 */
using Quantum;
using UnityEngine;
using UnityEngine.Audio;

public class SoundEffectAsset : AssetBase
{
    public AudioClip[] Clips;
    public float[] ClipLastPlayed;
    /// <summary>
    /// Both bounds default to 1, so volume and pitch stay fixed until they are changed.
    /// </summary>
    public float MinVolume = 1;
    public float MaxVolume = 1;
    public float MinPitch = 1;
    public float MaxPitch = 1;
    public AudioMixerGroup Group;
}
