using TMPro;
using UnityEngine;
using static SceneBuilder;

public static class MenuScreens
{
	public static void Build(Transform canvas)
	{
		Startscreen start = Screen<Startscreen>(canvas);
		start.Characters = Child(start.transform, "Characters");
		start.Logo = Child(start.transform, "Logo");

		Screen<AttractionScreen>(canvas);

		AutoReset autoReset = Child(canvas, "AutoReset").AddComponent<AutoReset>();
		autoReset.MaxInactiveDurationToReset = 300f;
		autoReset.ResetMessage = Child(autoReset.transform, "ResetMessage", false);
		autoReset.Countdown = autoReset.ResetMessage.AddComponent<TextMeshProUGUI>();

		CharacterOverlay overlay = Screen<CharacterOverlay>(canvas);
		overlay.Background = (RectTransform)Child(overlay.transform, "Background").transform;
		overlay.ActiveStates = new[] { EGameState.MainMenu, EGameState.LevelModeSelection, EGameState.Controls, EGameState.AudioSettings,
			EGameState.ButtonRemap, EGameState.ControllerButtonRemap, EGameState.ReplaySelection };

		Transform mainMenu = Panel(canvas, "MainMenu", EGameState.MainMenu).transform;
		StateButton(mainMenu, "Menu/Play", EGameState.LevelModeSelection);
		StateButton(mainMenu, "Menu/Replays", EGameState.ReplaySelection);
		StateButton(mainMenu, "Menu/Controls", EGameState.Controls);
		StateButton(mainMenu, "Menu/Audio", EGameState.AudioSettings);
		Element<BackButton>(mainMenu, "Menu/Back");

		AudioSettings audio = Screen<AudioSettings>(canvas);
		audio.Collection = Panel(audio.transform, "Panel", EGameState.AudioSettings, EGameState.IngameAudioSettings);
		audio.MasterVolume = Slider(audio.Collection.transform, "Settings/MasterVolume", audio.OnMasterVolumeChange);
		audio.MusicVolume = Slider(audio.Collection.transform, "Settings/MusicVolume", audio.OnMusicVolumeChange);
		audio.SFXVolume = Slider(audio.Collection.transform, "Settings/SFXVolume", audio.OnSFXVolumeChange);
		Element<BackButton>(audio.Collection.transform, "Menu/Back");

		ControlSettings controls = Screen<ControlSettings>(canvas);
		Transform controlsPanel = Panel(controls.transform, "Panel", EGameState.Controls, EGameState.IngameControls).transform;
		controls.MouseSensitivity = Slider(controlsPanel, "Settings/MouseSensitivity", controls.OnMouseSensitivityChanged);
		controls.MouseSensitivity.RangeEnd = 301;
		controls.DashInAimDirection = Toggle(controlsPanel, "Settings/DashInAimDirection", controls.OnDashInAimDirectionChanged);
		Button(controlsPanel, "Settings/Controls/Keyboard", controls.OpenControlRemapping);
		Button(controlsPanel, "Settings/Controls/Controller", controls.OpenControllerControlRemapping);
		controls.ResetRemappingButton = Button(controlsPanel, "Settings/Controls/Reset", controls.ResetControlRemapping);
		Element<BackButton>(controlsPanel, "Menu/Back");
	}
}
