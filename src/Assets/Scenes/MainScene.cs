/*
 * Builds the main scene: a Game object whose private serialized fields receive the project assets
 * and settings, and scene references with a camera at z = -10. A scaled canvas is then filled by
 * each screen builder in turn. The order matters: References must exist before MatchScreens reads
 * it, and the assets field must be set before LevelSelectionScreen reads it by reflection.
 */
using UnityEngine;

public static class MainScene
{
	public static void Build()
	{
		GameObject root = new GameObject("Game");
		Game game = root.AddComponent<Game>();
		ProjectAssets.Create(out AssetsReferences assets, out GameSettingsScriptableObject settings);
		SceneBuilder.SetSerialized(game, "_assetsInspector", assets);
		SceneBuilder.SetSerialized(game, "_gameSettings", settings);

		game.References = root.AddComponent<MainSceneReferences>();
		game.References.Camera = new GameObject("Camera").AddComponent<Camera>();
		game.References.Camera.transform.position = new Vector3(0, 0, -10);

		Transform canvas = SceneBuilder.Child(root.transform, "Canvas").transform;
		canvas.localScale = Vector3.one * SceneBuilder.UI_SCALE;
		MenuScreens.Build(canvas);
		MatchScreens.Build(root.transform, canvas);
		LevelSelectionScreen.Build(root.transform, canvas);
		PlayScreens.Build(root.transform, canvas);
		ReplayScreens.Build(root.transform, canvas);
		OnlineScreens.Build(root.transform, canvas);
		LobbyScreens.Build(root.transform, canvas);
		RemapScreens.Build(canvas);
	}
}
