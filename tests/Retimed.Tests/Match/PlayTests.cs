/*
 * Starts a versus round on level 0 without the menus: the constructor adds one keyboard-and-mouse
 * player with a fixed skin, subskin, colour and team and changes straight to Play. The tests run
 * frames past the start countdown, then check the Quantum frame, the HUD built from that player's
 * settings, movement from a held key, the pause overlay with its effect on Time.timeScale, and the
 * round ending by duration. A fresh game is booted per test and reset in Dispose.
 */
using System;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class PlayTests : IDisposable
	{
		const int KEYBOARD_AND_MOUSE = 4;

		public PlayTests()
		{
			GameRun.Boot();
			Game.Current.LocalPlayers.Add(new PlayerStartSetting { DeviceIndex = KEYBOARD_AND_MOUSE, BaseSkinID = 2, SubSkinID = 1, ColorID = 3, TeamID = 0 });
			RoundSettings settings = Game.Current.PlayRoundSettings;
			settings.LevelMode = LevelMode.Versus;
			settings.LevelIndex = 0;
			Game.ChangeMainGameState(EGameState.Play);
		}

		public void Dispose() => GameRun.Reset();

		/// <summary>
		/// Read through the level each time; after the round ends the level reference is null, so
		/// tests keep the world in a local before leaving play.
		/// </summary>
		static QuantumWorld World => Game.Current.References.Play.Level.World;

		[Fact]
		public unsafe void PlayersSpawnTheHudShowsThemAndAKeyMovesTheKeyboardPlayer()
		{
			// 240 frames at 1/60 s are 4 seconds, past the countdown: the round is running and the
			// countdown has finished on "Menu/Fight".
			GameRun.Frames(240);
			Frame f = World.QuantumGame.Frames.Current;
			Assert.Equal(RoundState.Running, f.Global->Round.State);
			Assert.False(World.UI.StartCountdown.IsPlayingCountdown());
			Assert.Equal("Menu/Fight", World.UI.StartCountdown.Text.text);
			Assert.Equal(f.Global->CameraMovement.CurrentPosition.CameraPosition.OrthographicSize.AsFloat, Game.Current.References.Camera.orthographicSize);
			Assert.Single(World.LocalComponents.ScoreDisplays.Displays);
			ScoreReference score = World.UI.Scores[0];
			Assert.True(score.gameObject.activeSelf);
			// The single score display shows the head sprite of skin 2, subskin 1, and the name
			// colour of colour 3, as set in the constructor, with a score of "0".
			Assert.Same(Game.Assets.CharacterSkins[2].Subskins[1].HeadAlive, score.CharacterImage.sprite);
			Assert.Equal(Game.Assets.ColorSkins[3].Color, score.NameText.color);
			Assert.Equal("0", score.ScoreText.text);

			PlayerReferences keyboard = World.LocalComponents.GetPlayerInstance(f.GetPlayer(0)->EntityRef).Player;
			Vector3 start = keyboard.transform.position;
			// Holding D for 30 frames (half a second) must carry the keyboard player more than 2
			// units along x.
			UnityEngine.Input.SetKeyHeld(KeyCode.D, true);
			GameRun.Frames(30);
			UnityEngine.Input.SetKeyHeld(KeyCode.D, false);
			GameRun.Frames(2);
			Assert.True(keyboard.transform.position.x > start.x + 2);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void PauseOpensTheOverlayResumesAndLeavesToTheMainMenu()
		{
			GameRun.Frames(240);
			PauseOverlay pause = GameRun.Find<PauseOverlay>();
			// The in-play pause menu offers Leave and Level Selection but no Main Menu button.
			// After 15 frames the world is paused and Time.timeScale is 0.
			GameRun.Press(KeyCode.P);
			Assert.True(Game.Current.PauseOverlayActive);
			Assert.Equal(EGameState.PauseMenu, Game.Current.PauseState.State);
			Assert.Equal("Menu/Pause", pause.Title.Term);
			Assert.False(pause.MainMenuButton.activeSelf);
			Assert.True(pause.LeaveButton.activeSelf);
			Assert.True(pause.LevelSelectionButton.activeSelf);
			GameRun.Frames(15);
			Assert.True(World.Paused);
			Assert.Equal(0f, Time.timeScale);

			// Return on the first entry resumes: the overlay closes and the start countdown plays
			// again. Only after 240 more frames is the world running at a time scale of 1.
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(1);
			Assert.False(Game.Current.PauseOverlayActive);
			Assert.Equal(EGameState.None, Game.Current.PauseState.State);
			Assert.Equal(EGameState.Play, Game.Current.State);
			Assert.True(World.UI.StartCountdown.IsPlayingCountdown());
			GameRun.Frames(240);
			Assert.False(World.Paused);
			Assert.Equal(1f, Time.timeScale);

			GameRun.Press(KeyCode.P);
			GameRun.Frames(15);
			// Two DownArrows reach the third entry, leave, which asks for confirmation. Confirming
			// returns to the main menu, drops the active world and unloads the level scene named
			// Rooftops.
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(15);
			Assert.Equal(EGameState.LeaveConfirmation, Game.Current.PauseState.State);
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(5);
			Assert.Equal(EGameState.MainMenu, Game.Current.State);
			Assert.False(Game.Current.PauseOverlayActive);
			Assert.Null(Game.Current.ActiveWorld);
			Assert.False(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Rooftops").isLoaded);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void LevelSelectionFromThePauseMenuResumesTimeThere()
		{
			GameRun.Frames(240);
			QuantumWorld world = World;
			GameRun.Press(KeyCode.P);
			GameRun.Frames(15);
			Assert.Equal(0f, Time.timeScale);
			// One DownArrow picks level selection, which closes the overlay and restores
			// Time.timeScale to 1 and the world to running.
			GameRun.Press(KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(15);
			Assert.Equal(EGameState.LevelSelection, Game.Current.State);
			Assert.False(Game.Current.PauseOverlayActive);
			Assert.False(world.Paused);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public unsafe void TheRoundEndsByItsDurationAndLeadsOnToLevelSelectionInItsWorld()
		{
			// Trace of the round length: 10 frames at 1/60 s plus 1280 at 0.05 s is about 64.2 s
			// and still in play, and 40 more frames (2 s) reach level selection. So the round with
			// this modifier ends between about 64.2 and 66.2 seconds of game time.
			Game.Current.CurrentModifier = new Modifier { Enabled = true, RoundDuration = Modifier_DefaultOneToTenUnlimited.One };
			GameRun.Frames(10);
			QuantumWorld world = World;
			GameRun.Frames(1280, 0.05f);
			Assert.Equal(EGameState.Play, Game.Current.State);
			GameRun.Frames(40, 0.05f);
			Assert.Equal(EGameState.LevelSelection, Game.Current.State);
			// Level selection reuses the round's world with its LevelSelection flag set in the
			// round globals, while the play level reference is cleared.
			Assert.Same(world, Game.Current.ActiveWorld);
			Assert.True(world.QuantumGame.Frames.Current.Global->Round.LevelSelection);
			Assert.Null(Game.Current.References.Play.Level);
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
