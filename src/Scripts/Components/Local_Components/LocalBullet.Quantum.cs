using Photon.Deterministic;
using Quantum;
using UnityEngine;

[LocalComponent(ComponentTypes.Bullet)]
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
