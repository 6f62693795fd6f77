/*
 * Asset whose ISettingsPrefab Prefab returns its ParticleSystems reference.
 */
using Quantum;

public class ParticleEffectAsset : AssetBase, Quantum.EnemyReferences.ISettingsPrefab<ParticleSystems> {
    public ParticleSystems Systems;

    public ParticleSystems Prefab => Systems;
}
