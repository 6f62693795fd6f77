/*
 * Local data for slow-motion particle effects: an asset ID and particle systems.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;



//Local Components
[LocalComponent(EntityTypes.SlowmotionParticleEffect)]
public unsafe class LocalParticleEffect
{
    public int AssetObjectID;
    public ParticleSystems Systems;
    
}
