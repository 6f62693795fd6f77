using UnityEngine;

public static class PlayContent
{
	public static void Fill(AssetsReferences assets, GameSettingsScriptableObject settings)
	{
	}
}
