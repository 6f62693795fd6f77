/*
 * Uses a List as a stack whose top is the last item; Pop on an empty list throws, while
 * LastOrDefault returns default.
 */
using System.Collections.Generic;

public static class ListUtil
{
	public static void Push<T>(this List<T> list, T item)
	{
		list.Add(item);
	}

	public static T Pop<T>(this List<T> list)
	{
		T item = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return item;
	}

	public static T LastOrDefault<T>(List<T> list)
	{
		return list.Count > 0 ? list[list.Count - 1] : default(T);
	}
}
