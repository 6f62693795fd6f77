using UnityEngine;

public static class LobbyScreens
{
	public static void Build(Transform root, Transform canvas)
	{
	}
}
