/*
 * Defines the five levels and, for each one, registers a scene builder plus Quantum level-data and
 * map assets in Resources. The character-selection and online-lobby maps get the same pair of
 * assets but no scene. Build creates a level hierarchy holding a camera default, a play area, five
 * spawn points, two background layers and a cloud, each prop carrying a SpriteRenderer with a
 * BlankSprite.
 */
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class LevelScenes
{
	public static LevelInfo[] CreateLevels()
	{
		return new[]
		{
			new LevelInfo { GUID = "Level_Rooftops", LevelName = "Rooftops", DisplayName = "Rooftops" },
			new LevelInfo { GUID = "Level_Harbour", LevelName = "Harbour", DisplayName = "Harbour" },
			new LevelInfo { GUID = "Level_Factory", LevelName = "Factory", DisplayName = "Factory" },
			new LevelInfo { GUID = "Level_Outpost", LevelName = "Outpost", DisplayName = "Outpost", StoryModeMap = true, NextStoryLevel = 4, AchievementKey = "OUTPOST" },
			new LevelInfo { GUID = "Level_Glacier", LevelName = "Glacier", DisplayName = "Glacier", StoryModeMap = true, AchievementKey = "GLACIER" }
		};
	}

	public static void Register()
	{
		foreach (LevelInfo level in CreateLevels())
		{
			// The lambda captures this local, so the deferred Build receives the name as it was at
			// registration.
			string name = level.LevelName;
			SceneManager.RegisterScene(name, () => Build(name));
			RegisterMap(level.GUID, level.LevelName);
		}
		RegisterMap(MatchScreens.CHARACTER_SELECTION_MAP, "CharacterSelection");
		RegisterMap(OnlineScreens.ONLINE_LOBBY_MAP, "OnlineLobby");
	}

	static void RegisterMap(string guid, string name)
	{
		// The level data's Guid is the map Guid plus "_LevelData", and the map's UserAsset links
		// to it by that Guid. For example, "Level_Harbour" yields "Level_Harbour_LevelData".
		AssetBase data = SceneBuilder.Asset<AssetBase>(name + " LevelData");
		data.AssetObject = new LevelData { Guid = guid + "_LevelData", DefaultPosition = new Quantum.CameraPosition { Position = new FPVector2(0, 4), OrthographicSize = 9 } };
		MapAsset map = SceneBuilder.Asset<MapAsset>(name + " Map");
		map.Settings = new Map { Guid = guid, UserAsset = new AssetObjectLink { Guid = data.AssetObject.Guid } };
		// Both assets are registered under the database path's "Levels" folder, keyed by each
		// asset's name.
		Resources.Register(QuantumEditorSettings.Instance.DatabasePathInResources + "/Levels/" + data.name, data);
		Resources.Register(QuantumEditorSettings.Instance.DatabasePathInResources + "/Levels/" + map.name, map);
	}

	static void Build(string name)
	{
		LevelReferences references = new GameObject(name).AddComponent<LevelReferences>();
		Transform root = references.transform;
		// Uses the same centre (0, 4) and size 9 as the Quantum LevelData default, with the Z
		// value taken from CameraSystem.
		references.DefaultPosition = new CameraPosition { Position = new Vector3(0, 4, CameraSystem.CAMERA_Z_POSITION), OrthographicSize = 9 };
		references.PlayArea = new Bounds2D { Center = new Vector2(0, 4), Extents = new Vector2(16, 9) };

		references.Spawnpoints = new SpawnPoint[5];
		// Spawn points sit on y = 0 at x = (i - 2) * 4, giving -8, -4, 0, 4, 8, with ID equal to
		// the index.
		for (int i = 0; i < references.Spawnpoints.Length; i++)
			references.Spawnpoints[i] = new SpawnPoint { Transform = Prop(root, "Spawnpoint " + i, new Vector3((i - 2) * 4, 0, 0)), ID = i };

		Transform far = Prop(root, "Background Far", new Vector3(0, 4, 20));
		Transform near = Prop(root, "Background Near", new Vector3(0, 2, 10));
		references.Backgrounds = new[] { new LevelBackground { Target = far, Speed = 0.8f }, new LevelBackground { Target = near, Speed = 0.4f } };
		references.Clouds = new[] { new Cloud { Transform = Prop(root, "Cloud", new Vector3(-6, 11, 15)), Speed = 0.5f } };
	}

	static Transform Prop(Transform parent, string name, Vector3 position)
	{
		Transform prop = new GameObject(name).transform;
		// Passing false for worldPositionStays makes the localPosition set next relative to the
		// level root.
		prop.SetParent(parent, false);
		prop.localPosition = position;
		prop.gameObject.AddComponent<SpriteRenderer>().sprite = SceneBuilder.BlankSprite(name);
		return prop;
	}
}
