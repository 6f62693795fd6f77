/*
 * Keeps reusable pools of ECS entities, component instances indexed by component ID, and prefab
 * instances for audio, bullets, balls, ripples, enemies, particles and decoils. The constructor
 * fills each pool from a PoolSizes asset. The Get methods pop from a pool or create a new object,
 * counting every extra one in the totals. Those totals feed AddDebugString, and SetNewSize uses
 * the prefab collections' TotalCount to raise recorded sizes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MS.ECS;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using DefaultNamespace;
using Entity = MS.ECS.Entity;

public class PoolManager
{
    public int TotalEntityCount;
    public Int32[]                         TotalComponentCount;
    public Stack<Entity>                   EntityPool;
    public PrefabPool<AudioSource>         AudioSources;
    public PrefabPool<BulletReference> BulletReferencePool;
    public PrefabPool<BallReference>   BallReferencePool;
    public PrefabPool<MeshRenderer> BulletRipplePool;

    public PrefabPoolCollection<EnemyReferences, EnemySettingsAsset> EnemyPools;
    
    public PrefabPoolCollection<ParticleSystems, ParticleEffectAsset> ParticlePools;

    public PrefabPoolCollection<DecoilReferences, DecoilEffectAsset> DecoilReferencePools;
    
    public Stack<IComponent>[] ComponentPools;
    
    public Transform Parent;

    public PoolManager(Transform parent, PoolSizes sizes)
    {
        Parent = parent;
        
        EntityPool = new Stack<Entity>(sizes.Entity);
        for (int i = 0; i < sizes.Entity; i++)
        {
            EntityPool.Push(new Entity());
        }
        // ResetAudioSource is handed to the audio pool as its reset callback.
        AudioSources = new PrefabPool<AudioSource>(Game.Assets.AudioSourcePrefab,
            parent, sizes.AudioSources, ResetAudioSource);
        BulletReferencePool = new PrefabPool<BulletReference>(Game.Assets.Bullet, parent, sizes.BulletReferences);
        BallReferencePool = new PrefabPool<BallReference>(Game.Assets.Ball, parent, sizes.BallReferences);
        BulletRipplePool =
            new PrefabPool<MeshRenderer>(Game.Assets.BulletRipple, parent, sizes.BulletRipples);

        EnemyPools = new PrefabPoolCollection<EnemyReferences, EnemySettingsAsset> (parent, sizes);
        ParticlePools = new PrefabPoolCollection<ParticleSystems, ParticleEffectAsset> (parent, sizes);
        DecoilReferencePools = new PrefabPoolCollection<DecoilReferences, DecoilEffectAsset> (parent, sizes);
        
        
        

        // Only component IDs 0 to 4 get pools. GetComponent and ReturnComponent index
        // ComponentPools by ID, so they need the type's ID to be in that range.
        int poolLength = 5;
        ComponentPools = new Stack<IComponent>[poolLength];
        for (int i = 0; i < poolLength; i++)
        {
            Type        type = EntityCollection.ComponentIDToType[i];
            Int32 count;
            // Components may list fewer entries than there are pools; missing entries get an empty
            // pool.
            if (sizes.Components.Length <= i)
            {
                count = 0;
            }
            else
            {
                count = sizes.Components[i];
            }
            var typePool   = new Stack<IComponent>(count);
            
            for (int j = 0; j < count; j++)
            {
                // The pools are prefilled with the component type looked up by its ID.
                typePool.Push((IComponent) Activator.CreateInstance(type));
            }
            ComponentPools[i] = typePool;
        }

        TotalEntityCount = sizes.Entity;
        TotalComponentCount = new int[poolLength];
        // Min caps the copy at poolLength, so extra entries in Components are ignored.
        Array.Copy (sizes.Components, TotalComponentCount, Mathf.Min (sizes.Components.Length, poolLength));
    }

    void ResetAudioSource(AudioSource source)
    {
        // This restores the clip, pitch and volume settings to their defaults and stops playback.
        source.Stop();
        source.clip   =  null;
        source.pitch  = 1f;
        source.volume = 1f;
    }

    public T GetComponent<T>() where T : IComponent, new()
    {
        int                type = EntityCollection.ComponentTypeToID[typeof(T)];
        Stack<IComponent> pool = ComponentPools[type];
        T                 c;
        // On an empty pool a new instance is made and counted in the total. Both paths call Reset
        // before returning.
        if (pool.Count > 0)
        {
            c = (T) pool.Pop ();
        }
        else
        {
            c = new T();
            TotalComponentCount[type]++;
        }

        c.Reset();
        return c;
    }

    public void ReturnComponent(IComponent component)
    {
        Type              type = component.GetType();
        int                key       = EntityCollection.ComponentTypeToID[type];
        Stack<IComponent> pool      = ComponentPools[key];
        // The key comes from the runtime type, so the component goes back to its own type's pool
        // after Release.
        component.Release();
        pool.Push(component);
    }

    public Entity GetEntity()
    {
        // This reads the entity pool on Game.Pool, not this instance's field.
        if (Game.Pool.EntityPool.Count > 0)
        {
            return Game.Pool.EntityPool.Pop();
        }
        
        TotalEntityCount++;
        return new Entity();
    }

    public void ReturnEntity(Entity entity)
    {
        // Components and Flag are cleared so a reused entity starts empty.
        entity.Components.Clear();
        entity.Flag = 0;
        EntityPool.Push(entity);
    }
    
    public void Finalize(PoolSizes sizes)
    {
    }
    bool SetNewSize<T, U> (Dictionary<string, PrefabSize> oldSizes, PrefabPoolCollection<T, U> poolCollection)
        where T : Component
        where U : AssetBase, Quantum.EnemyReferences.ISettingsPrefab<T>
    {
        var changed = false;
        // Sizes only grow. For example, a recorded size of 10 with TotalCount 14 becomes 14, while
        // TotalCount 8 leaves it at 10. Entries are keyed by the asset GUID.
        foreach (var pair in poolCollection.EnemyPools)
        {
            var asset = UnityDB.FindAsset(pair.Key);
            var guid = asset.AssetObject.Guid;

            if (oldSizes.TryGetValue(guid, out PrefabSize poolSize))
            {
                if (poolSize.Size < pair.Value.TotalCount)
                {
                    oldSizes[guid] = new PrefabSize
                    {
                        GUID = guid,
                        Name = asset.name,
                        Size = pair.Value.TotalCount
                    };
                    changed = true;
                }
            }
            else
            {
                // we also handle missing prefab sizes, to avoid having to do this manually when adding new enemy types
                oldSizes[guid] = new PrefabSize
                {
                    GUID = guid,
                    Name = asset.name,
                    Size = pair.Value.TotalCount
                };
                changed = true;
            }
        }
        
        return changed;
    }

    public void AddDebugString(StringBuilder builder)
    {
        // This writes one line of pool totals such as "Ent 120, Aud 8, ", then a line of component
        // totals in ID order.
        builder.AppendFormat("Ent {0}, ", TotalEntityCount);
        builder.AppendFormat("Aud {0}, ", AudioSources.TotalCount);
        builder.AppendFormat("Bul {0}, ", BulletReferencePool.TotalCount);
        builder.AppendFormat("Bal {0}, ", BallReferencePool.TotalCount);
        builder.AppendFormat("BuR {0}, ", BulletRipplePool.TotalCount);
        builder.AppendLine();
        
        builder.Append("Components: ");
        for (int i = 0; i < TotalComponentCount.Length; i++)
        {
            builder.AppendFormat("{0}, ", TotalComponentCount[i]);
        }
        builder.AppendLine();
    }

    static bool SetNewSize(ref int target, int value)
    {
        // This raises target only when value is larger, and returns whether it changed.
        if (target >= value)
        {
            return false;
        }

        target = value;
        return true;
    }
}
