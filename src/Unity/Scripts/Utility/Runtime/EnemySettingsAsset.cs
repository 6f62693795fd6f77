/*
 * Asset with enemy and spawner references; Prefab returns only Enemy.
 */
using Quantum;

public class EnemySettingsAsset : AssetBase, Quantum.EnemyReferences.ISettingsPrefab<EnemyReferences> {
    public EnemyReferences Enemy;
    public EnemySpawnerReferences EnemySpawner;

    public EnemyReferences Prefab => Enemy;
}
