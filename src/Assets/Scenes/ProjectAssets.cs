/*
 * Creates the project-wide assets and game settings in memory and fills them with placeholder
 * content, so scenes can run without authored assets. Create builds both objects and lets
 * PlayContent and MatchScreens fill their parts. It then copies level data into the Quantum-side
 * level settings. The copy runs last so it sees the final level list. Placeholder audio clips,
 * sprites and empty arrays come from the helpers below.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

public static class ProjectAssets
{
	public static void Create(out AssetsReferences assets, out GameSettingsScriptableObject settings)
	{
		assets = CreateAssets();
		settings = CreateGameSettings();
		PlayContent.Fill(assets, settings);
		MatchScreens.FillAssets(assets);
		MatchLevels(assets.LevelSettings, settings.LevelSettings.Value);
	}

	static AssetsReferences CreateAssets()
	{
		AssetsReferences assets = SceneBuilder.Asset<AssetsReferences>("AssetsReferences");
		// FillBlank runs first, so null ScriptableObject fields and null arrays exist before the
		// lines below write values into them.
		FillBlank(assets);
		assets.PoolSizes.AudioSources = 16;
		assets.AudioSettings = CreateSoundEffectSettings();
		assets.AudioSourcePrefab = Engine.Prefab(() => new GameObject("AudioSource").AddComponent<AudioSource>());
		assets.UISettings.ControllerButtons = new Sprite[32];
		for (int i = 0; i < assets.UISettings.ControllerButtons.Length; i++)
			assets.UISettings.ControllerButtons[i] = SceneBuilder.BlankSprite("ControllerButton " + i);
		assets.LevelSettings.Levels = LevelScenes.CreateLevels();
		assets.LevelSettings.FirstStoryLevel = 3;
		return assets;
	}

	static void MatchLevels(LevelSettings infos, Quantum.Retimed.Assets.LevelSettings levels)
	{
		levels.FirstStoryLevel = infos.FirstStoryLevel;
		// Gives the Quantum array the same length as the level infos. Existing entries are reused
		// and missing ones are created, then each gets its StoryModeMap copied. Example: 2
		// existing entries and 5 infos reuse slots 0 and 1 and create slots 2 to 4.
		Array.Resize(ref levels.Levels, infos.Levels.Length);
		for (int i = 0; i < levels.Levels.Length; i++)
		{
			levels.Levels[i] = levels.Levels[i] ?? new Quantum.Retimed.Assets.Level();
			levels.Levels[i].StoryModeMap = infos.Levels[i].StoryModeMap;
		}
	}

	static GameSettingsScriptableObject CreateGameSettings()
	{
		GameSettingsScriptableObject settings = SceneBuilder.Asset<GameSettingsScriptableObject>("GameSettings");
		FillBlank(settings);
		return settings;
	}

	static SoundEffectSettings CreateSoundEffectSettings()
	{
		SoundEffectSettings audio = SceneBuilder.Asset<SoundEffectSettings>("AudioSettings");
		AudioMixer mixer = new AudioMixer { name = "Mixer" };
		audio.SoundeffectGroup = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
		audio.MusicGroup = new AudioMixerGroup { name = "Music", audioMixer = mixer };
		// Walks every instance field, public or not. Each SoundEffectSetting field gets a
		// half-second blank clip routed to the SFX group. MusicTrack fields, except one named
		// exactly MainMenuTrack, get LAYER_COUNT one-minute layers.
		foreach (FieldInfo field in typeof(SoundEffectSettings).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (field.FieldType == typeof(SoundEffectSetting))
			{
				SoundEffectSetting sound = SceneBuilder.Asset<SoundEffectSetting>(field.Name);
				sound.clips.Add(BlankClip(field.Name, 0.5f));
				sound.Group = audio.SoundeffectGroup;
				field.SetValue(audio, sound);
			}
			else if (field.FieldType == typeof(MusicTrack) && field.Name != "MainMenuTrack")
			{
				MusicTrack track = SceneBuilder.Asset<MusicTrack>(field.Name);
				track.Layers = new AudioClip[MusicSystem.LAYER_COUNT];
				for (int i = 0; i < track.Layers.Length; i++)
					track.Layers[i] = BlankClip(field.Name + " Layer " + i, 60f);
				// The field named exactly MainMenuTrack is skipped above, so only other track
				// fields whose names end with that text loop.
				track.Loop = field.Name.EndsWith("MainMenuTrack");
				field.SetValue(audio, track);
			}
		}
		// ScriptableObject.CreateInstance already ran OnEnable while these fields were empty, so
		// it is called again here now that they are assigned.
		audio.OnEnable();
		return audio;
	}

	static AudioClip BlankClip(string name, float seconds)
	{
		// Mono at 44100 Hz and not streamed. Half a second gives 22050 samples, and 60 seconds
		// gives 2646000.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static void FillBlank(ScriptableObject asset)
	{
		// Visits only public fields, and only those that are null. ScriptableObject types get a
		// fresh instance and arrays get an empty array of their element type. Any other type stays
		// null.
		foreach (FieldInfo field in asset.GetType().GetFields())
		{
			if (field.GetValue(asset) != null)
				continue;
			if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
				field.SetValue(asset, ScriptableObject.CreateInstance(field.FieldType));
			else if (field.FieldType.IsArray)
				field.SetValue(asset, Array.CreateInstance(field.FieldType.GetElementType(), 0));
		}
	}
}
