/*
 * Serializable int id wrappers for asset references. The bullet and enemy links resolve to their
 * assets through UnityDB.FindAsset with that id.
 */
using System;

namespace Quantum
{
    [Serializable] public struct BulletSettingsLink { public int Id; }
    [Serializable] public struct EnemySettingsLink { public int Id; }
    [Serializable] public struct SoundEffectLink { public int Id; }
    [Serializable] public struct ParticleEffectLink { public int Id; }
    [Serializable] public struct DecoilEffectLink { public int Id; }
    [Serializable] public struct EffectRegionSettingLink { public int Id; }

    public static class AssetLinkExtensions
    {
        public static BulletSettingAsset GetUnityAsset(this BulletSettingsLink link) => UnityDB.FindAsset<BulletSettingAsset>(link.Id);
        public static EnemySettingsAsset GetUnityAsset(this EnemySettingsLink link) => UnityDB.FindAsset<EnemySettingsAsset>(link.Id);
    }
}
