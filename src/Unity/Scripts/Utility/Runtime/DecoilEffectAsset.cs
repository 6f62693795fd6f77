/*
 * Asset whose ISettingsPrefab Prefab returns its Decoil reference.
 */
using Quantum;

public class DecoilEffectAsset : AssetBase, Quantum.EnemyReferences.ISettingsPrefab<DecoilReferences> {
    public DecoilReferences Decoil;

    public DecoilReferences Prefab => Decoil;
}
