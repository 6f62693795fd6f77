/*
 * Small array helpers for growing by doubling, clearing, linear search, filling, mapping into a
 * new array, and building a string from a char pointer.
 */
using System;

public static class ArrayUtil
{
	public static void EnlargeArray<T>(ref T[] array)
	{
		// Doubles the length with a floor of 4: a length of 0 or 1 grows to 4 and 3 grows to 6;
		// existing elements keep their indexes.
		Array.Resize(ref array, Math.Max(4, array.Length * 2));
	}

	public static void Clear(Array array)
	{
		Array.Clear(array, 0, array.Length);
	}

	public static bool ContainsNonAlloc(int[] array, int value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i] == value)
				return true;
		}
		return false;
	}

	public static int[] CreateMinusOneArray(int length)
	{
		int[] array = new int[length];
		SetAll(array, -1);
		return array;
	}

	public static void SetAll<T>(T[] array, T value)
	{
		for (int i = 0; i < array.Length; i++)
			array[i] = value;
	}

	public static int IndexOf<T>(T[] array, Predicate<T> match)
	{
		return Array.FindIndex(array, match);
	}

	public static TOut[] Select<TIn, TOut>(TIn[] array, Func<TIn, TOut> selector)
	{
		TOut[] result = new TOut[array.Length];
		for (int i = 0; i < array.Length; i++)
			result[i] = selector(array[i]);
		return result;
	}

	public static unsafe string GetStringFromCharArray(char* chars, int length)
	{
		// The pointer must reference at least length readable chars; they are copied into the new
		// string.
		return new string(chars, 0, length);
	}
}
