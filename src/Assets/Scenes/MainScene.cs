using UnityEngine;

public static class MainScene
{
	public static void Build()
	{
		GameObject root = new GameObject("Game");
		Game game = root.AddComponent<Game>();
		SceneBuilder.SetSerialized(game, "_assetsInspector", ProjectAssets.CreateAssets());
		SceneBuilder.SetSerialized(game, "_gameSettings", ProjectAssets.CreateGameSettings());

		game.References = root.AddComponent<MainSceneReferences>();
		game.References.Camera = new GameObject("Camera").AddComponent<Camera>();
		game.References.Camera.transform.position = new Vector3(0, 0, -10);

		Transform canvas = SceneBuilder.Child(root.transform, "Canvas").transform;
		canvas.localScale = Vector3.one * SceneBuilder.UI_SCALE;
		MenuScreens.Build(canvas);
		RemapScreens.Build(canvas);
	}
}
