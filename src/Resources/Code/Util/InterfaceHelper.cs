/*
 * Collects every MonoBehaviour on the roots or their children that is a T, so T may be an
 * interface; results follow root order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class InterfaceHelper
{
	public static IEnumerable<T> GetComponentsInChildren<T>(GameObject[] roots, bool includeInactive)
	{
		List<T> result = new List<T>();
		foreach (GameObject root in roots)
		{
			foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(includeInactive))
			{
				if (behaviour is T item)
					result.Add(item);
			}
		}
		return result;
	}
}
