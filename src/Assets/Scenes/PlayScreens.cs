using UnityEngine;

public static class PlayScreens
{
	public static void Build(Transform root, Transform canvas)
	{
	}
}
