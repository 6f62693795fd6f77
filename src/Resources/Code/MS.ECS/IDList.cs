/*
 * Dense item list that callers can also address by an integer ID. A dictionary maps each ID to its
 * index, and removal swaps the last item into the gap, so indexes stay contiguous but order
 * changes.
 */
using System.Collections.Generic;

namespace MS.ECS
{
  public class IDList<T>
  {
    List<T> _items;
    List<int> _ids;
    Dictionary<int, int> _indexByID = new Dictionary<int, int>();

    public int Count { get { return _items.Count; } }

    public T this[int index] { get { return _items[index]; } }

    public IDList(int capacity)
    {
      _items = new List<T>(capacity);
      _ids = new List<int>(capacity);
    }

    public void Add(T item, int id)
    {
      _indexByID[id] = _items.Count;
      _items.Add(item);
      _ids.Add(id);
    }

    public T GetByID(int id)
    {
      return _items[_indexByID[id]];
    }

    public void RemoveAtID(int id)
    {
      // E.g. removing ID 7 at index 1 of [a,b,c] moves c to index 1 and remaps c's ID there; when
      // the removed item is last it remaps itself, which the final Remove undoes.
      int index = _indexByID[id];
      int last = _items.Count - 1;
      _items[index] = _items[last];
      _ids[index] = _ids[last];
      _indexByID[_ids[index]] = index;
      _items.RemoveAt(last);
      _ids.RemoveAt(last);
      _indexByID.Remove(id);
    }

    public void Clear()
    {
      _items.Clear();
      _ids.Clear();
      _indexByID.Clear();
    }
  }
}
