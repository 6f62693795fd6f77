/*
 * Local bullet data: a reference, plus a non-synced value that Reset sets to -1.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;

[LocalComponent(ComponentTypes.BulletComponent)]
public class LocalBullet
{
    public BulletReference Reference;
    [NonSynced]
    public int ApplyedWallBounceLeft;

    public void Reset()
    {
        ApplyedWallBounceLeft = -1;
    }
}
