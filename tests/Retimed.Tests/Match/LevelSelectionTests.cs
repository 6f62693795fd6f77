/*
 * Tests the level-selection screen, reached by menu key sequences and the keyboard player joining
 * and confirming in character selection. EnterLevelSelection returns a pointer to the
 * LevelSelection globals of the current Quantum frame, and the tests read its selection, turn and
 * interaction fields. The constructor and Dispose delete the save file and clear the scores, so
 * unlocks start from their defaults. The tests cover mouse hover and key selection, a saved story
 * result raising unlocks, a locked level refusing to start, and a championship ban turn.
 */
using System;
using System.IO;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class LevelSelectionTests : IDisposable
	{
		/// <summary>
		/// Level indices used by the unlock checks: on a fresh save the first starts unlocked at 0
		/// and the second locked at -1.
		/// </summary>
		const int OUTPOST = 3, GLACIER = 4;

		LevelSelection _screen;

		public LevelSelectionTests()
		{
			GameRun.Boot();
			// The file and scores are cleared before Init, so Init starts from defaults and not
			// from what an earlier test saved.
			File.Delete(FileLocations.SaveDataPath);
			SaveData.LevelScores.Clear();
			SaveData.Init();
			_screen = GameRun.Find<LevelSelection>();
		}

		public void Dispose()
		{
			File.Delete(FileLocations.SaveDataPath);
			SaveData.LevelScores.Clear();
			GameRun.Reset();
		}

		/// <summary>
		/// Key groups for each menu step. Play, Story, FreeForAll and SingleRound are all a single
		/// Return, and the names only record which menu each press answers. Versus sits one entry
		/// down and Championship two.
		/// </summary>
		static readonly KeyCode[] Play = { KeyCode.Return }, Story = { KeyCode.Return }, Versus = { KeyCode.DownArrow, KeyCode.Return },
			FreeForAll = { KeyCode.Return }, SingleRound = { KeyCode.Return }, Championship = { KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return };

		/// <summary>
		/// Presses each menu group with 15 frames after it, checks that character selection was
		/// reached, then joins and confirms the keyboard player. After 180 frames the state must be
		/// level selection in the same world. The returned pointer addresses the frame that is
		/// current at return.
		/// </summary>
		static unsafe LevelSelectionGlobals* EnterLevelSelection(params KeyCode[][] menu)
		{
			foreach (KeyCode[] keys in menu)
			{
				GameRun.Press(keys);
				GameRun.Frames(15);
			}
			Assert.Equal(EGameState.CharacterSelection, Game.Current.State);
			GameRun.Frames(15);
			QuantumWorld world = Game.Current.ActiveWorld;
			GameRun.Press(KeyCode.Return, KeyCode.Return);
			GameRun.Frames(180);
			Assert.Equal(EGameState.LevelSelection, Game.Current.State);
			Assert.Same(world, Game.Current.ActiveWorld);
			return &world.QuantumGame.Frames.Current.Global->LevelSelection;
		}

		[Fact]
		public unsafe void CharacterSelectionHandsItsWorldOnAndTheKeyboardPlayerClicksALevelIntoPlay()
		{
			LevelSelectionGlobals* selection = EnterLevelSelection(Play, Versus, FreeForAll, SingleRound);
			QuantumWorld world = Game.Current.ActiveWorld;
			Assert.Equal(0, selection->CurrentSelection);
			Assert.True(_screen.gameObject.activeSelf);
			Assert.False(_screen.StoryModeLines.activeSelf);
			Assert.True(_screen.Buttons[GLACIER].Inactive);
			Assert.Equal(9f, Game.Current.References.Camera.orthographicSize);
			// The button's world position is turned into a screen point for the mouse. Hovering
			// button 2 selects it, and the mouse is moved back to button 0 so that RightArrow then
			// goes from 0 to 1.
			UnityEngine.Input.SetMousePosition(Game.Current.References.Camera.WorldToScreenPoint(_screen.Buttons[2].transform.position));
			GameRun.Frames(3);
			Assert.Equal(2, selection->CurrentSelection);
			UnityEngine.Input.SetMousePosition(Game.Current.References.Camera.WorldToScreenPoint(_screen.Buttons[0].transform.position));
			GameRun.Frames(3);

			GameRun.Press(KeyCode.RightArrow);
			Assert.Equal(1, selection->CurrentSelection);
			Assert.Equal(UIElementState.Hover, _screen.Buttons[1].State);
			Assert.Equal("Harbour", _screen.Description.Term);

			GameRun.Press(KeyCode.Return);
			GameRun.Frames(2);
			Assert.Equal(EGameState.Play, Game.Current.State);
			Assert.Equal(1, Game.Current.PlayRoundSettings.LevelIndex);
			Assert.False(Game.Current.PlayRoundSettings.CharacterSelection);
			Assert.False(_screen.gameObject.activeSelf);
			// Starting play drops the QuantumGame of the world that character selection handed
			// over.
			Assert.Null(world.QuantumGame);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public unsafe void AStoryResultIsSavedWithItsBestTimeAndUnlocksTheNextDifficultyAndLevel()
		{
			Assert.Equal(0, SaveData.UnlockStatus[OUTPOST]);
			Assert.Equal(-1, SaveData.UnlockStatus[GLACIER]);

			// Records a 95.5 second result on difficulty 0 of the first level and writes the save
			// file. After the reboot, that level reads unlock 1 and the next level reads 0 instead
			// of -1.
			SaveData.UpdateScore(OUTPOST, 0, 2, 95.5f);
			Assert.True(File.Exists(FileLocations.SaveDataPath));

			GameRun.Boot();
			_screen = GameRun.Find<LevelSelection>();
			Assert.Equal(95.5f, SaveData.GetScore(OUTPOST, 0).BestTime);
			Assert.Equal(1, SaveData.UnlockStatus[OUTPOST]);
			Assert.Equal(0, SaveData.UnlockStatus[GLACIER]);

			LevelSelectionGlobals* selection = EnterLevelSelection(Play, Story);
			// Story selection opens on the first level, with difficulty 1 open and difficulty 2
			// still inactive, as its unlock of 1 allows.
			Assert.Equal(OUTPOST, selection->CurrentSelection);
			Assert.True(_screen.StoryModeRoot.activeSelf);
			Assert.False(_screen.Buttons[GLACIER].Lock.activeSelf);
			Assert.False(_screen.DifficultyButtons[1].Inactive);
			Assert.True(_screen.DifficultyButtons[2].Inactive);

			// Return moves the keys to the difficulty choice. Difficulty 0, which has a saved
			// time, shows the best-time term; difficulty 1 shows an empty text; Return then starts
			// that level on difficulty 1.
			GameRun.Press(KeyCode.Return);
			Assert.Equal(ButtonInteraction.Gameplay, selection->ButtonInteraction);
			Assert.Equal("Menu/BestTime", _screen.BestTime.text);
			GameRun.Press(KeyCode.RightArrow);
			Assert.Equal("", _screen.BestTime.text);
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(2);
			Assert.Equal(EGameState.Play, Game.Current.State);
			Assert.Equal((OUTPOST, 1), (Game.Current.PlayRoundSettings.LevelIndex, Game.Current.PlayRoundSettings.StoryModeDifficulty));
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public unsafe void ALockedLevelCannotBeClicked()
		{
			LevelSelectionGlobals* selection = EnterLevelSelection(Play, Story);
			Assert.True(_screen.Buttons[GLACIER].Lock.activeSelf);

			// With no saved result the second level stays locked: it can be selected, but it shows
			// the lock and an inactive start button. Return leaves the interaction on Level and
			// the state unchanged.
			GameRun.Press(KeyCode.RightArrow);
			Assert.Equal(GLACIER, selection->CurrentSelection);
			Assert.True(_screen.Lock.activeSelf);
			Assert.True(_screen.StartButton.Inactive);

			GameRun.Press(KeyCode.Return);
			GameRun.Frames(2);
			Assert.Equal(ButtonInteraction.Level, selection->ButtonInteraction);
			Assert.Equal(EGameState.LevelSelection, Game.Current.State);
		}

		[Fact]
		public unsafe void InAChampionshipTheTeamBansALevelThenChoosesOneOfTheOthers()
		{
			LevelSelectionGlobals* selection = EnterLevelSelection(Play, Versus, FreeForAll, Championship);
			int[] levels = Game.Current.PlayRoundSettings.PlayedLevels;
			Assert.True(_screen.TurnBanner.activeSelf);
			Assert.Equal("Menu/ChoseBan", _screen.TurnMessageLocalize.Term);
			// Championship mode starts with three levels open and the banner asking for a ban.
			Assert.Equal(3, Array.FindAll(_screen.Buttons, b => !b.Inactive).Length);

			int banned = selection->CurrentSelection;
			// The first Return bans the selected level, making its button inactive, and hands the
			// choice to team 0. The second Return plays one of the remaining levels, so the played
			// index differs from the ban and is among PlayedLevels.
			GameRun.Press(KeyCode.Return);
			Assert.Equal(0, selection->ActiveTeam);
			Assert.False(selection->Banning);
			Assert.True(_screen.Buttons[banned].Inactive);
			Assert.Equal("Menu/ChoseMap", _screen.TurnMessageLocalize.Term);

			GameRun.Press(KeyCode.Return);
			GameRun.Frames(2);
			Assert.Equal(EGameState.Play, Game.Current.State);
			Assert.NotEqual(banned, Game.Current.PlayRoundSettings.LevelIndex);
			Assert.Contains(Game.Current.PlayRoundSettings.LevelIndex, levels);
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
