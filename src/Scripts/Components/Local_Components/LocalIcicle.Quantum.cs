/*
 * Local icicle data storing the applied colour ID, state and bullet-hit flag.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;



//Local Components
[LocalComponent(EntityTypes.Icicle)]
public unsafe class LocalIcicle
{
    public IcicleReferences Reference;
    public int AppliedColorID;
    public IcicleState StateApplyed;
    public bool AppliedBulletHit;
}
