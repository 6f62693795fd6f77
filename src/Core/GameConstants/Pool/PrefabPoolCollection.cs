/*
 * Maps asset ids to PrefabPool instances. Each pool is created on first use from the asset found
 * in UnityDB and pre-filled to the size configured for that asset's GUID.
 */
using System.Collections.Generic;
using Quantum;
using UnityEngine;

public class PrefabPoolCollection<T, U> where T : Component where U : AssetBase, Quantum.EnemyReferences.ISettingsPrefab<T>
{
    public Dictionary<int, PrefabPool<T>> EnemyPools = new Dictionary<int, PrefabPool<T>>();

    private readonly Transform _parent;
    private readonly PoolSizes _sizes;

    public PrefabPoolCollection(Transform parent, PoolSizes sizes)
    {
        _parent = parent;
        _sizes = sizes;
    }

    private PrefabPool<T> GetPool(int assetId)
    {
        if (!EnemyPools.TryGetValue(assetId, out PrefabPool<T> pool))
        {
            U asset = (U) UnityDB.FindAsset(assetId);
            pool = new PrefabPool<T>(asset.Prefab, _parent, GetSize(asset.AssetObject.Guid));
            EnemyPools.Add(assetId, pool);
        }

        return pool;
    }

    /// <summary>
    /// Searches PoolSizes.PrefabSizes one entry at a time. An unlisted GUID or a null list gives 0,
    /// so that pool starts empty and grows on demand.
    /// </summary>
    private int GetSize(string guid)
    {
        if (_sizes.PrefabSizes != null)
        {
            foreach (PrefabSize size in _sizes.PrefabSizes)
            {
                if (size.GUID == guid)
                {
                    return size.Size;
                }
            }
        }

        return 0;
    }

    public T Obtain(int assetId)
    {
        return GetPool(assetId).Obtain();
    }

    /// <summary>
    /// An id that has no pool yet first builds one, pre-filled, then takes the instance.
    /// </summary>
    public void Return(T instance, int assetId)
    {
        GetPool(assetId).Return(instance);
    }
}
