using UnityEngine;

public static class LevelSelectionScreen
{
	public static void Build(Transform root, Transform canvas)
	{
	}
}
