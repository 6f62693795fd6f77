using UnityEngine;

public static class ReplayScreens
{
	public static void Build(Transform root, Transform canvas)
	{
	}
}
