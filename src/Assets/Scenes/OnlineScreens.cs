using UnityEngine;

public static class OnlineScreens
{
	public static void Build(Transform root, Transform canvas)
	{
	}
}
