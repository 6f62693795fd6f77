/*
 * Drives character selection with keyboard presses only, from the main menu through the round
 * menus to the selection screen. Enter chooses free-for-all or team mode, then waits until the
 * screen reports its Selecting state. Each test works on the first selection room and checks its
 * state and setting, then the players handed on to the game. A fresh game is booted per test and
 * reset in Dispose.
 */
using System;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class CharacterSelectionTests : IDisposable
	{
		CharacterSelection _selection;

		public CharacterSelectionTests() => GameRun.Boot();

		/// <summary>
		/// The presses match the menu sequences in LevelSelectionTests: Return is Play and
		/// Down+Return is Versus. Then Return picks free-for-all, or Down+Return picks the mode
		/// below it, which the TeamMode assertion shows is teams. The final Return is the
		/// single-round choice. Fifteen frames between menus and 30 after entering let each screen
		/// settle before the next press.
		/// </summary>
		void Enter(bool teams)
		{
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(15);
			GameRun.Press(KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(15);
			if (teams)
				GameRun.Press(KeyCode.DownArrow);
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(15);
			GameRun.Press(KeyCode.Return);
			Assert.Equal(EGameState.CharacterSelection, Game.Current.State);
			_selection = Game.Current.References.CharacterSelection;
			Assert.Equal(teams ? TeamMode.Team : TeamMode.None, _selection.TeamMode);
			GameRun.Frames(30);
			Assert.Equal(CharacterSelection.CharacterSelectionRoomState.Selecting, _selection.State);
		}

		public void Dispose() => GameRun.Reset();

		[Fact]
		public void APlayerJoinsChoosesASkinAndColourAndOnceReadyMovesOnToLevelSelection()
		{
			Enter(false);
			PlayerSelectionInfo room = _selection.PlayerSelections[0];
			Assert.Equal(CharacterSelectionState.NameEntry, room.State);

			// Return on the keyboard joins room 0 and gives it device index 4, the value PlayTests
			// calls KEYBOARD_AND_MOUSE.
			GameRun.Press(KeyCode.Return);
			Assert.Equal(CharacterSelectionState.Selected, room.State);
			Assert.Equal(4, room.Setting.DeviceIndex);
			GameRun.Press(KeyCode.P);
			GameRun.Frames(15);
			Assert.Equal(EGameState.CharacterSelectionPause, Game.Current.PauseState.State);
			// While paused, the RightArrow press is taken by the pause menu, so after Escape
			// closes the overlay the room's skin is still 0.
			GameRun.Press(KeyCode.RightArrow, KeyCode.Escape);
			GameRun.Frames(2);
			Assert.False(Game.Current.PauseOverlayActive);
			Assert.Equal(CharacterSelectionState.Selected, room.State);
			Assert.Equal(0, room.Setting.BaseSkinID);
			GameRun.Press(KeyCode.RightArrow, KeyCode.Q);
			Assert.Equal(1, room.Setting.BaseSkinID);
			// Q advances the colour from skin 1's default, wrapping around the colour list: a
			// default of 5 with 6 colours gives (5 + 1) % 6 = 0.
			int colour = (Game.Assets.CharacterSkins[1].DefaultColorSkinID + 1) % Game.Assets.ColorSkins.Length;
			Assert.Equal(colour, room.Setting.ColorID);
			Assert.Same(Game.Assets.CharacterSkins[1].Subskins[0].EntireBody, _selection.Shared.SelectionRooms[0].CharacterImage.sprite);

			// Confirming hands one local player with skin 1 and the chosen colour to the game, and
			// the room moves to Destroying. 180 frames, three seconds at the default step, bring
			// the game to level selection.
			GameRun.Press(KeyCode.Return);
			Assert.Equal(CharacterSelectionState.Destroying, room.State);
			Assert.Equal(new[] { 1 }, Array.ConvertAll(Game.Current.LocalPlayers.ToArray(), p => p.BaseSkinID));
			Assert.Equal(colour, Game.Current.LocalPlayers[0].ColorID);

			GameRun.Frames(180);
			Assert.Equal(EGameState.LevelSelection, Game.Current.State);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void AbortLeavesTheSelectionAndFreesTheRoom()
		{
			Enter(false);
			// Return joins and Escape leaves again, so the room goes back to NameEntry with no
			// device (-1) and its join text showing.
			GameRun.Press(KeyCode.Return, KeyCode.Escape);
			PlayerSelectionInfo room = _selection.PlayerSelections[0];
			Assert.Equal(CharacterSelectionState.NameEntry, room.State);
			Assert.Equal(-1, room.Setting.DeviceIndex);
			Assert.True(_selection.Shared.SelectionRooms[0].JoinText.activeSelf);
		}
	
		[Fact]
		public void InTeamModeAPlayerFirstChoosesATeamWhichSetsItsColour()
		{
			Enter(true);
			PlayerSelectionInfo room = _selection.PlayerSelections[0];
			// In team mode, joining opens team selection first. RightArrow picks team 1, which
			// sets colour 1, and the later Q press leaves the colour at 1.
			GameRun.Press(KeyCode.Return);
			Assert.Equal(CharacterSelectionState.TeamSelection, room.State);
			GameRun.Press(KeyCode.RightArrow);
			Assert.Equal(1, room.Setting.TeamID);
			Assert.Equal(1, room.Setting.ColorID);
			GameRun.Press(KeyCode.Return, KeyCode.Q);
			Assert.Equal(CharacterSelectionState.Selected, room.State);
			Assert.Equal(1, room.Setting.ColorID);
			GameRun.Press(KeyCode.Return);
			Assert.Equal(1, Game.Current.LocalPlayers[0].TeamID);
		}
	}
}
