using UnityEngine;

public static class MatchScreens
{
	public static void Build(Transform root, Transform canvas)
	{
	}
}
