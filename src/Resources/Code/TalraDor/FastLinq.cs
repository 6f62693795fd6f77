/*
 * Allocation-light query extensions over sequences and arrays; predicates may take a state value,
 * and Any and the state-free First both go through the First overload that reports a match in an
 * out parameter.
 */
using System;
using System.Collections.Generic;

namespace TalraDor.Linq
{
  public static class FastLinq
  {
    public static List<int> Range(int start, int count)
    {
      List<int> range = new List<int>(count);
      for (int i = 0; i < count; i++)
        range.Add(start + i);
      return range;
    }

    public static T First<TState, T>(this IEnumerable<T> source, TState state, Func<TState, T, bool> predicate)
    {
      foreach (T item in source)
      {
        if (predicate(state, item))
          return item;
      }

      // A miss and a match equal to default(T) look alike here; the bool-returning overload tells
      // them apart.
      return default(T);
    }

    public static bool First<TState, T>(this IEnumerable<T> source, TState state, Func<TState, T, bool> predicate, out T result)
    {
      foreach (T item in source)
      {
        if (predicate(state, item))
        {
          result = item;
          return true;
        }
      }

      result = default(T);
      return false;
    }

    public static bool First<T>(this IEnumerable<T> source, Func<T, bool> predicate, out T result)
    {
      // The predicate itself is passed as the state, so the lambda captures nothing.
      return source.First(predicate, (p, item) => p(item), out result);
    }

    public static bool Any<TState, T>(this IEnumerable<T> source, TState state, Func<TState, T, bool> predicate)
    {
      return source.First(state, predicate, out T _);
    }

    public static int Count<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
      int count = 0;
      foreach (T item in source)
      {
        if (predicate(item))
          count++;
      }

      return count;
    }

    public static IEnumerable<T> Select<T>(this IEnumerable<T> source)
    {
      // The same sequence comes back unchanged; nothing is projected or copied.
      return source;
    }

    public static void ForEach<TState, T>(this T[] array, TState state, Action<TState, T> action)
    {
      for (int i = 0; i < array.Length; i++)
        action(state, array[i]);
    }

    public static T ElementAtBounded<T>(this T[] array, int index)
    {
      // Out-of-range indexes clamp to the nearest end: -3 gives element 0 and 10 on a four-element
      // array gives element 3; an empty array throws because Math.Clamp rejects a max below min.
      return array[Math.Clamp(index, 0, array.Length - 1)];
    }
  }
}
