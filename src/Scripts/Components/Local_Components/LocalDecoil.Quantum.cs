/*
 * Local data for decoil entities: an asset object ID and references.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;



//Local Components
[LocalComponent(EntityTypes.Decoil)]
public unsafe class LocalDecoil
{
    public int AssetObjectID;
    public DecoilReferences References;
}
