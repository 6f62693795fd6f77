/*
 * Loop-based array and list helpers whose predicates can take a separate state argument; Shuffle
 * draws from the random-range function that Init installs.
 */
using System;
using System.Collections.Generic;

namespace MSLib.Linq
{
  public static class FastLinq
  {
    /// <summary>
    /// Until Init runs this returns min, so Shuffle swaps each element with index 0 and always
    /// gives one fixed order, e.g. [a,b,c] becomes [b,c,a].
    /// </summary>
    static Func<int, int, int> _random = (min, max) => min;

    public static void Init(int capacity, Func<int, int, int> random)
    {
      _random = random;
    }

    public static bool ContainsNonAlloc<T>(List<T> list, T value)
    {
      for (int i = 0; i < list.Count; i++)
      {
        if (EqualityComparer<T>.Default.Equals(list[i], value))
          return true;
      }

      return false;
    }

    /// <summary>
    /// An empty array throws, as the index becomes -1.
    /// </summary>
    public static T Last<T>(this T[] array)
    {
      return array[array.Length - 1];
    }

    public static int FirstIndexOf<TState, T>(this T[] array, TState state, Func<TState, T, bool> predicate)
    {
      for (int i = 0; i < array.Length; i++)
      {
        if (predicate(state, array[i]))
          return i;
      }

      return -1;
    }

    public static int[] SelectIndexes<T>(this T[] array)
    {
      int[] indexes = new int[array.Length];
      for (int i = 0; i < indexes.Length; i++)
        indexes[i] = i;
      return indexes;
    }

    public static T[] Shuffle<T>(this T[] array)
    {
      for (int i = array.Length - 1; i > 0; i--)
      {
        // With a random function whose max is exclusive, j lies in 0..i, which makes this an
        // in-place Fisher–Yates shuffle; the same array is returned.
        int j = _random(0, i + 1);
        T tmp = array[i];
        array[i] = array[j];
        array[j] = tmp;
      }

      return array;
    }

    public static T[] Range<T>(this T[] array, int start, int count)
    {
      T[] range = new T[count];
      Array.Copy(array, start, range, 0, count);
      return range;
    }

    public static void ToArray<T>(this T[] array, ref T[] target)
    {
      // Reuses target when it is long enough; its entries past array.Length keep their old values,
      // so the caller must track the copied length.
      if (target == null || target.Length < array.Length)
        target = new T[array.Length];
      Array.Copy(array, target, array.Length);
    }
  }
}
