/*
 * Checks the main game-state machine from the start screen: changes swap which screen objects are
 * active, each change pushes the state it leaves onto the navigation stack, and NavigateBack pops
 * it again. One test reboots only to the key-wait screen, one shows a change requested during
 * another change being run after it, and one shows that with the pause overlay up, changes go to
 * the pause state and leave the main state alone. Game.Current and UserSettings are static, so
 * each test boots a fresh game in the constructor and Dispose resets it.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class GameStateTests : IDisposable
	{
		/// <summary>
		/// Looked up once after boot and compared by reference, so they belong to the game booted
		/// in the constructor and must be found again after any new boot.
		/// </summary>
		Startscreen _start;
		RoundModeSelectionState _roundMode;
		AttractionScreen _attraction;
		AutoReset _autoReset;

		public GameStateTests()
		{
			GameRun.Boot();
			// Backing out of the main menu leaves each test at the start screen with an empty
			// navigation stack, and the assertions below start from there.
			Game.Current.NavigateBack();
			Assert.Equal(0, Engine.ExceptionCount);
			_start = GameRun.Find<Startscreen>();
			_roundMode = GameRun.Find<RoundModeSelectionState>();
			_attraction = GameRun.Find<AttractionScreen>();
			_autoReset = GameRun.Find<AutoReset>();
			// UserSettings is static and outlives the test, so the flag is set here and cleared
			// again in Dispose.
			UserSettings.ExhibitionMode = true;
		}

		public void Dispose()
		{
			GameRun.Reset();
			UserSettings.ExhibitionMode = false;
		}

		static StateData Main => Game.Current.MainState;

		[Fact]
		public void BootWaitsForAKeyThenBackLeadsToTheTitleAndVToTheAttractScreen()
		{
			// A reboot creates new screen objects, so the fields are found again. Without the
			// Return press the game stays on the start screen with the bootstrap scene active and
			// nothing on the stack.
			GameRun.Boot(false);
			_start = GameRun.Find<Startscreen>();
			_attraction = GameRun.Find<AttractionScreen>();
			UserSettings.ExhibitionMode = true;
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.False(_start.gameObject.activeSelf);
			Assert.True(LoadMainScene.BootstrapSceneActive);
			Assert.Empty(Main.NavigationStack);

			GameRun.Press(KeyCode.Return);

			Assert.Equal(EGameState.MainMenu, Game.Current.State);
			Assert.False(LoadMainScene.BootstrapSceneActive);
			Assert.False(SceneManager.GetSceneByName(ProjectScenes.Bootstrap).isLoaded);
			// Leaving the start screen unloads the bootstrap scene and pushes StartScreen as the
			// state to go back to.
			Assert.Equal(new[] { EGameState.StartScreen }, Main.NavigationStack);

			GameRun.Frames(15);
			GameRun.Press(KeyCode.Escape);
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.True(_start.gameObject.activeSelf);

			GameRun.Press(KeyCode.V);
			Assert.Equal(EGameState.AttractionScreen, Game.Current.State);
			Assert.True(_attraction.gameObject.activeSelf);
			GameRun.Press(KeyCode.Return);
			Assert.Equal(EGameState.MainMenu, Game.Current.State);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void ChangesSwapTheActiveScreensAndNavigateBackWalksTheStack()
		{
			Game.ChangeMainGameState(EGameState.RoundModeSelection);
			Assert.False(_start.gameObject.activeSelf);
			Assert.True(_roundMode.gameObject.activeSelf);

			// Trace: StartScreen to RoundModeSelection to AttractionScreen pushes each state it
			// leaves, giving [StartScreen, RoundModeSelection]; the current state itself is not on
			// the stack.
			Game.ChangeMainGameState(EGameState.AttractionScreen);
			Assert.False(_roundMode.gameObject.activeSelf);
			Assert.True(_attraction.gameObject.activeSelf);
			Assert.Equal(new[] { EGameState.StartScreen, EGameState.RoundModeSelection }, Main.NavigationStack);

			Game.Current.NavigateBack();
			Assert.Equal(EGameState.RoundModeSelection, Game.Current.State);
			Assert.True(_roundMode.gameObject.activeSelf);
			Assert.False(_attraction.gameObject.activeSelf);
			Assert.Equal(new[] { EGameState.StartScreen }, Main.NavigationStack);

			Game.ChangeMainGameState(EGameState.AttractionScreen);
			// Navigating back to a named state pops down to it in one call, so from [StartScreen,
			// RoundModeSelection] the stack ends empty and only the start screen is active.
			Game.Current.NavigateBack(Main, EGameState.StartScreen);
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.True(_start.gameObject.activeSelf);
			Assert.False(_attraction.gameObject.activeSelf);
			Assert.Empty(Main.NavigationStack);
		}

		[Fact]
		public void AChangeRequestedWhileChangingIsQueuedAndAppliedAfterwards()
		{
			Game.ChangeMainGameState(EGameState.IngameHowToPlay);
			// One frame whose delta is 20 seconds past the reset limit pushes the idle time over
			// it; the state assertion shows no reset happens while in IngameHowToPlay.
			Engine.RunFrame(_autoReset.MaxInactiveDurationToReset + 20f);
			Assert.Equal(EGameState.IngameHowToPlay, Game.Current.State);

			// AutoReset is entered by this change, sees the idle time and asks for the start screen mid-change.
			Game.ChangeMainGameState(EGameState.RoundModeSelection);

			// The queued StartScreen change runs only after the RoundModeSelection change
			// completes, so that state is pushed as well: the stack grows from [StartScreen,
			// IngameHowToPlay] to three entries instead of being unwound. The queue is empty and
			// the changing flag is cleared afterwards.
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.Equal(new[] { EGameState.StartScreen, EGameState.IngameHowToPlay, EGameState.RoundModeSelection }, Main.NavigationStack);
			Assert.Empty(Main.NextGameStates);
			Assert.False(Main.StateChanging);
			Assert.True(_start.gameObject.activeSelf);
			Assert.False(_roundMode.gameObject.activeSelf);
			Assert.Contains(_start, Main.ActiveStates);
			Assert.DoesNotContain(_roundMode, Main.ActiveStates);
		}

		[Fact]
		public void WithThePauseOverlayActiveChangesGoToThePauseState()
		{
			// The flag takes effect on the next frame, which is why one frame is run before the
			// change.
			Game.Current.NextFramePauseOverlayActive = true;
			Engine.RunFrame(0.02f);

			Game.ChangeGameState(EGameState.RoundModeSelection);
			// With the overlay active the request lands in the pause state: the main state stays
			// StartScreen with its stack empty, and both screens are active at once.
			Assert.Equal(EGameState.RoundModeSelection, Game.Current.PauseState.State);
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.True(_roundMode.gameObject.activeSelf);
			Assert.True(_start.gameObject.activeSelf);
			Assert.Empty(Main.NavigationStack);

			// With the overlay still up, going back acts on the pause state, returning it to None
			// and hiding the round-mode screen while the main state is untouched.
			Game.Current.NavigateBack();
			Assert.Equal(EGameState.None, Game.Current.PauseState.State);
			Assert.False(_roundMode.gameObject.activeSelf);
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
		}
	}
}
