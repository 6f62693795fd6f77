/*
 * Local component holding the references for enemy spawner entities.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;

//Local Components
[LocalComponent(EntityTypes.EnemySpawner)]
public unsafe class LocalEnemySpawner
{
    public EnemySpawnerReferences References;
}
