/*
 * Keeps inactive copies of one prefab under a parent so they can be reused instead of instantiated
 * each time. The constructor pre-fills a stack. Obtain pops and activates an instance, creating a
 * new one when the stack runs dry. Return runs the optional reset, deactivates the instance,
 * re-parents it and pushes it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class PrefabPool<T> where T : Component
{
    private readonly T _prefab;
    private readonly Transform _parent;
    private readonly Action<T> _reset;
    private readonly Stack<T> _free;

    /// <summary>
    /// Counts every instance ever created, whether it is pooled or handed out.
    /// </summary>
    public int TotalCount;

    public PrefabPool(T prefab, Transform parent, int size, Action<T> reset = null)
    {
        _prefab = prefab;
        _parent = parent;
        _reset = reset;
        _free = new Stack<T>(size);
        for (int i = 0; i < size; i++)
        {
            _free.Push(Create());
        }
    }

    private T Create()
    {
        T instance = Object.Instantiate(_prefab, _parent);
        instance.gameObject.SetActive(false);
        TotalCount++;
        return instance;
    }

    public T Obtain()
    {
        T instance = null;
        // Skips entries that Unity reports as null, such as destroyed objects.
        while (_free.Count > 0 && instance == null)
        {
            instance = _free.Pop();
        }

        if (instance == null)
        {
            instance = Create();
        }

        instance.gameObject.SetActive(true);
        return instance;
    }

    public void Return(T instance)
    {
        if (instance == null)
        {
            return;
        }

        _reset?.Invoke(instance);
        instance.gameObject.SetActive(false);
        instance.transform.SetParent(_parent, false);
        _free.Push(instance);
    }
}
