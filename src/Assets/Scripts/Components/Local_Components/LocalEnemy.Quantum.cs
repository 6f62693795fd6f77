/*
 * Local data for enemy components: a reference object, an asset object ID and two speed-tracking
 * values.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;
using Spine.Unity;


//Local Components
[LocalComponent(ComponentTypes.Enemy)]
public class LocalEnemy
{
    //--Data Displayed
    public EnemyReferences Instance;
    public int AssetObjectID;

    public float SpeedVelocity;
    public float PreviousSpeed;
}
