/*
 * Returns the first T on a scene's root objects, not their children, or null if none has one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneUtil
{
	public static T GetComponentInRoot<T>(Scene scene) where T : Component
	{
		foreach (GameObject root in scene.GetRootGameObjects())
		{
			T component = root.GetComponent<T>();
			if (component != null)
				return component;
		}
		return null;
	}
}
