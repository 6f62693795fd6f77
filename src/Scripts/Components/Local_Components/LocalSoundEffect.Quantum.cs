/*
 * Local slow-motion sound: an audio source and its default pitch.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;



//Local Components
[LocalComponent(EntityTypes.SlowmotionSoundEffect)]
public unsafe class LocalSoundEffect
{
    public AudioSource Source;
    public float DefaultPitch;
}
