using Photon.Deterministic;
using Quantum;
using UnityEngine;



//Local Components
[LocalComponent(EntityTypes.SoundEffect)]
public unsafe class LocalSoundEffect
{
    public AudioSource Source;
    public float DefaultPitch;
}
