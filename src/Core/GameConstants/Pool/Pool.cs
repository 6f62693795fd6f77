/*
 * An object pool that creates size items up front. Obtain returns the first item that isFree
 * accepts, or otherwise creates and keeps a new one, so the pool only grows. Obtain doesn't change
 * the item, so whether it counts as free depends only on isFree.
 */
using System;
using System.Collections.Generic;

public class Pool<T>
{
    private readonly List<T> _items;
    private readonly Func<T> _create;
    private readonly Func<T, bool> _isFree;

    public Pool(Func<T> create, Func<T, bool> isFree, int size)
    {
        _create = create;
        _isFree = isFree;
        _items = new List<T>(size);
        for (int i = 0; i < size; i++)
        {
            _items.Add(create());
        }
    }

    public T Obtain()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_isFree(_items[i]))
            {
                return _items[i];
            }
        }

        T item = _create();
        _items.Add(item);
        return item;
    }
}
