using System;
using System.IO;
using System.Linq;
using Quantum.Retimed.Assets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Retimed.Tests
{
	/// <summary>
	/// Runs with the other "Engine" classes, never in parallel, since they all share static state.
	/// </summary>
	[Collection("Engine")]
	public class MenuTests : IDisposable
	{
		public MenuTests()
		{
			// Settings are static and can be written to the ini, so both are reset before booting.
			// File.Delete does nothing if the file is missing.
			File.Delete(FileLocations.IniPath);
			UserSettings.MasterVolume = UserSettings.MusicVolume = UserSettings.MouseSensitivity = 1f;
			UserSettings.DashInAimDirection = false;
			GameRun.Boot();
		}

		public void Dispose() => GameRun.Reset();

		/// <summary>
		/// Single throws on zero or several matches. The panel name tells apart labels that appear
		/// in more than one panel.
		/// </summary>
		static UIButton Button(string label, string panel = null) =>
			Game.Current.GetComponentsInChildren<UIButton>(true).Single(b => b.name == label && (panel == null || b.transform.parent.name == panel));

		/// <summary>
		/// A yellow background marks the highlighted button, white the others.
		/// </summary>
		static Color Background(UIElement element) => element.transform.Find("Background").GetComponent<Image>().color;

		[Fact]
		public void KeyboardNavigationAppliesRoundSettingsOnTheWayToCharacterSelection()
		{
			GameRun.Press(KeyCode.Return);
			Assert.Equal(EGameState.LevelModeSelection, Game.Current.State);
			// The 15 frames let the screen finish opening before its highlight is checked.
			GameRun.Frames(15);
			Assert.Equal(Color.yellow, Background(Button("Menu/Story")));

			GameRun.Press(KeyCode.DownArrow);
			Assert.Equal(Color.white, Background(Button("Menu/Story")));
			Assert.Equal(Color.yellow, Background(Button("Menu/Versus")));
			GameRun.Press(KeyCode.Return);
			Assert.Equal(EGameState.TeamModeSelectionFreeForAll, Game.Current.State);
			Assert.Equal(LevelMode.Versus, Game.Current.PlayRoundSettings.LevelMode);

			GameRun.Frames(15);
			// Down then Return picks the second option. Choosing Team leaves Championship
			// available.
			GameRun.Press(KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(TeamMode.Team, Game.Current.PlayRoundSettings.TeamMode);
			Assert.True(Button("Menu/Championship").gameObject.activeInHierarchy);

			GameRun.Frames(15);
			GameRun.Press(KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(EGameState.BOxSelection, Game.Current.State);
			GameRun.Frames(15);
			// The second round mode is BestOf, and the second BOx entry sets the target to 3 wins.
			GameRun.Press(KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(EGameState.CharacterSelection, Game.Current.State);
			Assert.Equal(RoundMode.BestOf, Game.Current.PlayRoundSettings.RoundMode);
			Assert.Equal(3, Game.Current.PlayRoundSettings.BOxTargetRoundWins);
			// The stack lists every screen passed through, oldest first, and leaves out the
			// current CharacterSelection.
			Assert.Equal(new[] { EGameState.StartScreen, EGameState.MainMenu, EGameState.LevelModeSelection,
				EGameState.TeamModeSelectionFreeForAll, EGameState.RoundModeSelection, EGameState.BOxSelection }, Game.Current.MainState.NavigationStack);
		}

		[Fact]
		public void TheMouseHoversAndClicksAndTheGlyphsFollowTheInputDevice()
		{
			UIButton audio = Button("Menu/Audio");
			// Hovering the button's screen point for 2 frames switches UI input to Mouse and
			// highlights it.
			UnityEngine.Input.SetMousePosition(Game.Current.References.Camera.WorldToScreenPoint(audio.transform.position));
			GameRun.Frames(2);
			Assert.Equal(InputType.Mouse, Game.Current.UIInput.InputType);
			Assert.Equal(Color.yellow, Background(audio));

			GameRun.Press(KeyCode.Mouse0);
			Assert.Equal(EGameState.AudioSettings, Game.Current.State);
			Image glyph = GameRun.Find<AudioSettings>().Collection.GetComponentInChildren<BackButton>().transform.Find("Glyph").GetComponent<Image>();
			// The glyph sprite index is Abort plus an offset: 24 while the mouse is the last
			// input, 16 after a keyboard press.
			Assert.Same(Game.Assets.UISettings.ControllerButtons[(int)ButtonType.Abort + 24], glyph.sprite);
			GameRun.Press(KeyCode.DownArrow);
			Assert.Same(Game.Assets.UISettings.ControllerButtons[(int)ButtonType.Abort + 16], glyph.sprite);
		}

		[Fact]
		public void OnlineModeHidesTheSinglePlayerRoundModes()
		{
			Game.Current.PlayRoundSettings.LevelMode = LevelMode.Online;
			Game.ChangeMainGameState(EGameState.RoundModeSelection);
			Assert.False(Button("Menu/Championship").gameObject.activeSelf);
			Assert.True(Button("Menu/BestOf").gameObject.activeInHierarchy);
		}

		[Fact]
		public void AudioSlidersApplyTheVolumesAndLeavingWritesTheSettingsFile()
		{
			// A value that fails to parse and an extra key must not stop the later lines loading,
			// so MusicVolume still comes back as 0.5. Booting again makes the file be read.
			File.WriteAllText(FileLocations.IniPath, "MasterVolume=abc\nExhibitionMode=1\nMusicVolume=0.5\n");
			GameRun.Boot();
			Assert.Equal(0.5f, UserSettings.MusicVolume);
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(EGameState.AudioSettings, Game.Current.State);
			GameRun.Frames(15);
			// Each left step lowers the volume by 0.01, so two presses take 1 to 0.98.
			GameRun.Press(KeyCode.LeftArrow, KeyCode.LeftArrow);
			Assert.Equal(0.98f, UserSettings.MasterVolume, 3);
			Assert.Equal(0.98f, AudioListener.volume, 3);

			GameRun.Press(KeyCode.DownArrow, KeyCode.LeftArrow);
			Assert.Equal(0.49f, UserSettings.MusicVolume, 3);
			Game.Assets.AudioSettings.MusicGroup.audioMixer.GetFloat("MusicVolume", out float decibel);
			// The mixer takes decibels: 20·log10(0.49) ≈ -6.2 dB.
			Assert.Equal(20f * Mathf.Log10(0.49f), decibel, 3);

			GameRun.Press(KeyCode.Escape);
			Assert.Equal(EGameState.MainMenu, Game.Current.State);
			string ini = File.ReadAllText(FileLocations.IniPath);
			// Leaving the screen writes the file, one "Key=value" line each, with '\n' endings and
			// '.' decimals.
			Assert.Contains("MasterVolume=0.98\n", ini);
			Assert.Contains("MusicVolume=0.49\n", ini);
		}

		[Fact]
		public void ControlSettingsChangeSensitivityAndDashDirectionAndAreWritten()
		{
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			Assert.Equal(EGameState.Controls, Game.Current.State);
			GameRun.Frames(15);
			GameRun.Press(KeyCode.RightArrow);
			// One right step adds 0.01 to the sensitivity.
			Assert.Equal(1.01f, UserSettings.MouseSensitivity, 3);
			GameRun.Press(KeyCode.DownArrow, KeyCode.Return);
			Assert.True(UserSettings.DashInAimDirection);

			GameRun.Press(KeyCode.Escape);
			string ini = File.ReadAllText(FileLocations.IniPath);
			Assert.Contains("MouseSensitivity=1.01\n", ini);
			// The bool is written as "True", the form bool.ToString gives.
			Assert.Contains("DashInAimDirection=True\n", ini);
		}

		[Fact]
		public void MenuMusicPlaysItsLayersAndButtonsPlayTheirSounds()
		{
			SoundEffectSettings sounds = Game.Assets.AudioSettings;
			MusicTrackInstance track = MusicSystem.GetActiveTrack(Game.Current.MenuMusic);
			Assert.Same(sounds.MainMenuTrack, track.TrackSettings);
			// Only the first two layers are at full volume. All samples still play, one per layer
			// clip, so layers can be faded in later.
			Assert.Equal(new[] { 1f, 1f, 0f, 0f, 0f }, track.TargetLayerVolumes);
			Assert.All(Game.Current.MenuMusic.Samples, s => Assert.True(s.Source.isPlaying));
			Assert.Equal(sounds.MainMenuTrack.Layers, Game.Current.MenuMusic.Samples.Select(s => s.Source.clip));

			// One Return plays both the preclick and the click clip.
			GameRun.Press(KeyCode.Return);
			AudioSource[] playing = Game.Current.GetComponentsInChildren<AudioSource>(true).Where(s => s.isPlaying).ToArray();
			Assert.Contains(playing, s => s.clip == sounds.MenuClick.clips[0]);
			Assert.Contains(playing, s => s.clip == sounds.MenuPreclick.clips[0]);
		}
	}
}
