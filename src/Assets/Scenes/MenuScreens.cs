/*
 * Builds the menu screens on the canvas: start and attraction screens, an inactivity auto-reset,
 * and a character overlay whose panels each belong to a game state. Buttons lead from the main
 * menu to level mode, then team mode, round mode and best-of count, and end at character
 * selection. Each RoundSettingsButton callback flags which settings it changes. The audio and
 * control panels are tied to both their menu and in-game states, and their sliders and toggles
 * call the settings components' handlers.
 */
using Quantum.Retimed.Assets;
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
		overlay.ActiveStates = new[] { EGameState.MainMenu, EGameState.LevelModeSelection, EGameState.TeamModeSelectionFreeForAll,
			EGameState.RoundModeSelection, EGameState.BOxSelection, EGameState.Controls, EGameState.AudioSettings,
			EGameState.ButtonRemap, EGameState.ControllerButtonRemap, EGameState.ReplaySelection };

		Transform mainMenu = Panel(overlay.transform, "MainMenu", EGameState.MainMenu).transform;
		StateButton(mainMenu, "Menu/Play", EGameState.LevelModeSelection);
		StateButton(mainMenu, "Menu/Replays", EGameState.ReplaySelection);
		StateButton(mainMenu, "Menu/Controls", EGameState.Controls);
		StateButton(mainMenu, "Menu/Audio", EGameState.AudioSettings);
		Element<BackButton>(mainMenu, "Menu/Back");

		Transform levelMode = Panel(overlay.transform, "LevelModeSelection", EGameState.LevelModeSelection).transform;
		// Story flags level, round and team mode in one chained assignment and goes straight to
		// character selection, skipping the team and round panels. TeamMode itself is flagged but
		// not assigned.
		RoundSettingsButton(levelMode, "Menu/Story", EGameState.CharacterSelection, c =>
		{
			c.ChangeLevelMode = c.ChangeRoundMode = c.ChangeTeamMode = true;
			c.LevelMode = LevelMode.Story;
			c.RoundMode = RoundMode.StoryPreparation;
		});
		RoundSettingsButton(levelMode, "Menu/Versus", EGameState.TeamModeSelectionFreeForAll, c =>
		{
			c.ChangeLevelMode = true;
			c.LevelMode = LevelMode.Versus;
		});
		Button(levelMode, "Menu/Online", () => Game.Current.References.QuantumRoom.EnsureConnectedAndGoToOnlineMenu());
		Element<BackButton>(levelMode, "Menu/Back");

		Transform teamMode = Panel(overlay.transform, "TeamModeSelection", EGameState.TeamModeSelectionFreeForAll).transform;
		// The same free-for-all and teams callbacks as the duel panel in LobbyScreens, minus Duel.
		RoundSettingsButton(teamMode, "Menu/FreeForAll", EGameState.RoundModeSelection, c => c.ChangeTeamMode = true);
		RoundSettingsButton(teamMode, "Menu/Teams", EGameState.RoundModeSelection, c =>
		{
			c.ChangeTeamMode = true;
			c.TeamMode = TeamMode.Team;
		});
		Element<BackButton>(teamMode, "Menu/Back");

		RoundModeSelectionState roundModeState = Screen<RoundModeSelectionState>(overlay.transform);
		Transform roundMode = Panel(roundModeState.transform, "Panel", EGameState.RoundModeSelection).transform;
		RoundSettingsButton(roundMode, "Menu/SingleRound", EGameState.CharacterSelection, c => c.ChangeRoundMode = c.ChangeTournamentRules = true);
		RoundSettingsButton(roundMode, "Menu/BestOf", EGameState.BOxSelection, c =>
		{
			c.ChangeRoundMode = c.ChangeTournamentRules = true;
			c.RoundMode = RoundMode.BestOf;
		});
		// The Championship button is kept so that it can be listed in SinglePlayerButtons below.
		UIButton championship = RoundSettingsButton(roundMode, "Menu/Championship", EGameState.CharacterSelection, c =>
		{
			c.ChangeRoundMode = c.ChangeTournamentRules = true;
			c.RoundMode = RoundMode.Championship;
		});
		RoundSettingsButton(roundMode, "Menu/ProFeatures", EGameState.CharacterSelection, c =>
		{
			// ProFeatures is the only round mode here that also sets TournamentRules to true.
			c.ChangeRoundMode = c.ChangeTournamentRules = c.TournamentRules = true;
			c.RoundMode = RoundMode.ProFeatures;
		});
		roundModeState.SinglePlayerButtons = new[] { championship.gameObject };
		Element<BackButton>(roundMode, "Menu/Back");

		Transform bestOf = Panel(overlay.transform, "BOxSelection", EGameState.BOxSelection).transform;
		// wins 2, 3 and 4 give the terms "Menu/BestOf3", "Menu/BestOf5" and "Menu/BestOf7" (wins *
		// 2 - 1), and each sets BOxTargetRoundWins to wins.
		for (int wins = 2; wins <= 4; wins++)
		{
			// A for loop shares one variable across iterations, so without this copy every
			// callback would see the final value 5.
			int targetWins = wins;
			RoundSettingsButton(bestOf, "Menu/BestOf" + (wins * 2 - 1), EGameState.CharacterSelection, c =>
			{
				c.ChangeBOxTargetRoundWins = true;
				c.BOxTargetRoundWins = targetWins;
			});
		}
		Element<BackButton>(bestOf, "Menu/Back");

		AudioSettings audio = Screen<AudioSettings>(canvas);
		// One panel is shared by the menu and in-game audio states.
		audio.Collection = Panel(audio.transform, "Panel", EGameState.AudioSettings, EGameState.IngameAudioSettings);
		audio.MasterVolume = Slider(audio.Collection.transform, "Settings/MasterVolume", audio.OnMasterVolumeChange);
		audio.MusicVolume = Slider(audio.Collection.transform, "Settings/MusicVolume", audio.OnMusicVolumeChange);
		audio.SFXVolume = Slider(audio.Collection.transform, "Settings/SFXVolume", audio.OnSFXVolumeChange);
		Glyph(Element<BackButton>(audio.Collection.transform, "Menu/Back").transform, ButtonType.Abort);

		ControlSettings controls = Screen<ControlSettings>(canvas);
		Transform controlsPanel = Panel(controls.transform, "Panel", EGameState.Controls, EGameState.IngameControls).transform;
		controls.MouseSensitivity = Slider(controlsPanel, "Settings/MouseSensitivity", controls.OnMouseSensitivityChanged);
		// RangeEnd is changed after Slider has created the element.
		controls.MouseSensitivity.RangeEnd = 301;
		controls.DashInAimDirection = Toggle(controlsPanel, "Settings/DashInAimDirection", controls.OnDashInAimDirectionChanged);
		Button(controlsPanel, "Settings/Controls/Keyboard", controls.OpenControlRemapping);
		Button(controlsPanel, "Settings/Controls/Controller", controls.OpenControllerControlRemapping);
		controls.ResetRemappingButton = Button(controlsPanel, "Settings/Controls/Reset", controls.ResetControlRemapping);
		Glyph(Element<BackButton>(controlsPanel, "Menu/Back").transform, ButtonType.Abort);
	}
}
