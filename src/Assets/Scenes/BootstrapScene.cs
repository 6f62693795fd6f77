/*
 * Creates the bootstrap scene: one LoadMainScene object whose Loading and PressAnyKey fields point
 * at new children of the same names.
 */
using UnityEngine;

public static class BootstrapScene
{
	public static void Build()
	{
		GameObject root = new GameObject("LoadMainScene");
		LoadMainScene loader = root.AddComponent<LoadMainScene>();
		loader.Loading = SceneBuilder.Child(root.transform, "Loading");
		loader.PressAnyKey = SceneBuilder.Child(root.transform, "PressAnyKey");
	}
}
