using System;
using System.IO;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class LevelSelectionTests : IDisposable
	{
		const int OUTPOST = 3, GLACIER = 4;

		LevelSelection _screen;

		public LevelSelectionTests()
		{
			GameRun.Boot();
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

		static PlayerStartSetting Keyboard(int teamID) => new PlayerStartSetting { DeviceIndex = 4, TeamID = teamID, BaseSkinID = 0, ColorID = 0 };

		static unsafe LevelSelectionGlobals* EnterLevelSelection(RoundMode roundMode, params PlayerStartSetting[] players)
		{
			RoundSettings settings = Game.Current.PlayRoundSettings;
			settings.LevelMode = LevelMode.Versus;
			settings.RoundMode = roundMode;
			settings.CharacterSelection = true;
			if (roundMode == RoundMode.Championship) LevelSelection.GenerateRandomChampionshipLevels(settings);
			QuantumWorld world = new QuantumWorld(settings, new GameObject("Level").AddComponent<LevelReferences>(), default, Game.Current.References.Camera);
			Game.Current.ActiveWorld = world;
			world.Update();
			int[] indices = world.Session.LocalPlayerIndices;
			world.QuantumGame.SendCommand(indices[0], new CharacterSelectionConnectedCommand("Tester", indices));
			GameRun.Frames(1);
			world.Update();
			for (int i = 0; i < players.Length; i++)
				world.QuantumGame.SendCommand(indices[i], new CharacterSelectionChange(CharacterSelectionState.Ready, players[i]));
			Game.Current.LocalPlayers.AddRange(players);
			for (int i = 0; i < 600 && !world.QuantumGame.Frames.Current.Global->Round.LevelSelection; i++)
			{
				GameRun.Frames(1);
				world.Update();
			}
			Game.ChangeMainGameState(EGameState.LevelSelection);
			GameRun.Frames(2);
			Assert.Equal(EGameState.LevelSelection, Game.Current.State);
			return &world.QuantumGame.Frames.Current.Global->LevelSelection;
		}

		[Fact]
		public unsafe void CharacterSelectionHandsItsWorldOnAndTheKeyboardPlayerClicksALevelIntoPlay()
		{
			foreach (KeyCode[] keys in new[] { new[] { KeyCode.Return }, new[] { KeyCode.DownArrow, KeyCode.Return }, new[] { KeyCode.Return }, new[] { KeyCode.Return } })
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
			LevelSelectionGlobals* selection = &world.QuantumGame.Frames.Current.Global->LevelSelection;
			Assert.Equal(0, selection->CurrentSelection);
			Assert.True(_screen.gameObject.activeSelf);
			Assert.False(_screen.StoryModeLines.activeSelf);
			Assert.True(_screen.Buttons[GLACIER].Inactive);
			Assert.Equal(9f, Game.Current.References.Camera.orthographicSize);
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
			Assert.Null(world.QuantumGame);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public unsafe void AStoryResultIsSavedWithItsBestTimeAndUnlocksTheNextDifficultyAndLevel()
		{
			Assert.Equal(0, SaveData.UnlockStatus[OUTPOST]);
			Assert.Equal(-1, SaveData.UnlockStatus[GLACIER]);

			SaveData.UpdateScore(OUTPOST, 0, 2, 95.5f);
			Assert.True(File.Exists(FileLocations.SaveDataPath));

			GameRun.Boot();
			_screen = GameRun.Find<LevelSelection>();
			Assert.Equal(95.5f, SaveData.GetScore(OUTPOST, 0).BestTime);
			Assert.Equal(1, SaveData.UnlockStatus[OUTPOST]);
			Assert.Equal(0, SaveData.UnlockStatus[GLACIER]);

			LevelSelectionGlobals* selection = EnterLevelSelection(RoundMode.StoryPreparation, Keyboard(0));
			Assert.Equal(OUTPOST, selection->CurrentSelection);
			Assert.True(_screen.StoryModeRoot.activeSelf);
			Assert.False(_screen.Buttons[GLACIER].Lock.activeSelf);
			Assert.False(_screen.DifficultyButtons[1].Inactive);
			Assert.True(_screen.DifficultyButtons[2].Inactive);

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
			LevelSelectionGlobals* selection = EnterLevelSelection(RoundMode.StoryPreparation, Keyboard(0));
			Assert.True(_screen.Buttons[GLACIER].Lock.activeSelf);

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
		public unsafe void InAChampionshipTheFirstTeamBansALevelThenItIsTheOtherTeamsTurn()
		{
			PlayerStartSetting other = new PlayerStartSetting { DeviceIndex = 0, TeamID = 1, BaseSkinID = 1, ColorID = 1 };
			LevelSelectionGlobals* selection = EnterLevelSelection(RoundMode.Championship, Keyboard(0), other);
			int[] levels = Game.Current.PlayRoundSettings.PlayedLevels;
			Assert.True(_screen.TurnBanner.activeSelf);
			Assert.Equal("Menu/ChoseBan", _screen.TurnMessageLocalize.Term);
			Assert.Equal(3, Array.FindAll(_screen.Buttons, b => !b.Inactive).Length);

			int banned = selection->CurrentSelection;
			GameRun.Press(KeyCode.Return);
			Assert.Equal(1, selection->ActiveTeam);
			Assert.False(selection->Banning);
			Assert.True(_screen.Buttons[banned].Inactive);
			Assert.Equal("Menu/ChoseMap", _screen.TurnMessageLocalize.Term);

			GameRun.Press(KeyCode.Return);
			GameRun.Frames(2);
			Assert.Equal(EGameState.LevelSelection, Game.Current.State);
			Assert.Contains(banned, levels);
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
