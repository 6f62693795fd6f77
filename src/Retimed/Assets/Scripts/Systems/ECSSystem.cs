using System;

public abstract class TupleList
{
  public int Count;
  abstract public void Add(MS.ECS.Entity entity);
  abstract public void Remove(int entityID);
  abstract public int  IndexOf(int id);
  abstract public void Clear();
  /// <summary>
  /// Sorts element indices, not the elements; e.g. Count 3 gives some order of {0, 1, 2}. Count 0
  /// gives an empty array.
  /// </summary>
  public int[] GetSortOrder(Comparison<int> comparison)
  {
    int[] order = new int[Count];
    for (int i = 0; i < Count; ++i)
    {
      order[i] = i;
    }

    Array.Sort(order, comparison);
    return order;
  }

  /// <summary>
  /// Returns the index of the maximal element
  /// </summary>
  /// <param name="comparison">Takes the index of the element as parameter</param>
  public int IndexOfMax(Comparison<int> comparison)
  {
    // Returns 0 when Count is 0 or 1. On ties the earlier index wins, since only a strictly
    // greater element replaces max.
    int max = 0;
    for (int i = 1; i < Count; i++)
    {
      if (comparison(max, i) < 0)
      {
        max = i;
      }
    }

    return max;
  }
}
