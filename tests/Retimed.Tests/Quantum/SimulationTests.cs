using System;
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class SimulationTests : IDisposable
	{
		const int KEYBOARD_AND_MOUSE = 4;

		readonly List<EGameState> _changes = new List<EGameState>();
		QuantumWorld _world;

		public SimulationTests()
		{
			Engine.Reset();
			UnityDB.Init(true);
			Game.Assets = ScriptableObject.CreateInstance<AssetsReferences>();
			Game.Assets.PlayerInputSetting = new PlayerInputSettings();
			GameSettings.Instance = new GameSettings
			{
				LevelSettings = new Quantum.Retimed.Assets.LevelSettings { Levels = new[] { new Quantum.Retimed.Assets.Level(), new Quantum.Retimed.Assets.Level() } }
			};
			GameObject go = new GameObject("Game");
			go.SetActive(false);
			Game.Current = go.AddComponent<Game>();
			Game.Current.UIInput = new UIInput();
			EventOnGameStateChange.OnRaisedFromGame += OnGameStateChange;
		}

		public void Dispose()
		{
			EventOnGameStateChange.OnRaisedFromGame -= OnGameStateChange;
			_world?.Destroy();
			SaveData.UnlockStatus = null;
			Game.Current = null;
			Game.Assets = null;
			GameSettings.Instance = null;
			Engine.Reset();
		}

		void OnGameStateChange(EventOnGameStateChange change, IDeterministicGame game)
		{
			if (game == _world?.QuantumGame) _changes.Add(change.NewState);
		}

		unsafe Frame Start(RoundSettings settings)
		{
			Game.Current.PlayRoundSettings = settings;
			LevelReferences references = new GameObject("Level").AddComponent<LevelReferences>();
			_world = new QuantumWorld(settings, references, default, new GameObject("Camera").AddComponent<Camera>());
			_world.Callbacks.OnUpdateView -= _world.OnUpdateView;
			_world.Session.Update(0);
			return _world.QuantumGame.Frames.Current;
		}

		void Seconds(double seconds)
		{
			int fps = _world.Session.SessionConfig.UpdateFPS;
			for (int i = 0; i < Math.Round(seconds * fps); i++) _world.Session.Update(1.0 / fps);
		}

		void Tick() => Seconds(1.0 / _world.Session.SessionConfig.UpdateFPS);

		void Click(int index)
		{
			UIInput input = Game.Current.UIInput;
			input.InputType = InputType.Mouse;
			input.MouseHoverIndex = index;
			input.Mouse = true;
			Tick();
			input.Mouse = false;
			Tick();
		}

		unsafe Frame ToLevelSelection(RoundSettings settings)
		{
			settings.LevelMode = LevelMode.Versus;
			settings.CharacterSelection = true;
			Frame f = Start(settings);
			int[] players = _world.Session.LocalPlayerIndices;
			_world.Session.SendCommand(players[0], new CharacterSelectionConnectedCommand("Tester", players));
			Tick();
			PlayerStartSetting mouse = new PlayerStartSetting { DeviceIndex = KEYBOARD_AND_MOUSE, TeamID = 0, BaseSkinID = 1, ColorID = 2 };
			PlayerStartSetting pad = new PlayerStartSetting { DeviceIndex = 0, TeamID = 1, BaseSkinID = 3, SubSkinID = 1, ColorID = 4 };
			_world.QuantumGame.SendCommand(players[0], new CharacterSelectionChange(CharacterSelectionState.Selected, mouse));
			_world.QuantumGame.SendCommand(players[1], new CharacterSelectionChange(CharacterSelectionState.Ready, pad));
			Tick();
			_world.QuantumGame.SendCommand(players[0], new CharacterSelectionChange(CharacterSelectionState.Ready, mouse));
			Seconds(3);
			Assert.Equal(new[] { EGameState.LevelSelection }, _changes);
			return f;
		}

		[Fact]
		public unsafe void SpawnCommandSpawnsThePlayerWithItsSettingAndRaisesEventOnPlayerSpawned()
		{
			List<PlayerRef> spawned = new List<PlayerRef>();
			Action<EventOnPlayerSpawned, IDeterministicGame> onSpawned = (e, game) => spawned.Add(e.Player);
			EventOnPlayerSpawned.OnRaisedFromGame += onSpawned;
			try
			{
				Game.Current.LocalPlayers.Add(new PlayerStartSetting { DeviceIndex = 1, TeamID = 1, BaseSkinID = 2, SubSkinID = 1, ColorID = 3 });
				Frame f = Start(new RoundSettings { LevelMode = LevelMode.Controller });
				Tick();

				Assert.Equal(new PlayerRef[] { 0 }, spawned);
				Player* player = f.GetPlayer(0);
				Assert.True(player != null);
				Assert.Equal(1, player->TeamID.ID);
				Assert.Equal((2, 1, 3), (player->PlayerSkin.BaseSkinID, player->PlayerSkin.SubSkinID, player->PlayerSkin.ColorID));
				Assert.Equal(1, Quantum.Retimed.Systems.InputSystem.GetLocalInput(f, 0).DeviceIndex);
			}
			finally
			{
				EventOnPlayerSpawned.OnRaisedFromGame -= onSpawned;
			}
		}

		[Fact]
		public unsafe void RoundRunsThroughCountdownAndIntroToRunningAndEndsByTheRoundDuration()
		{
			Game.Current.LocalPlayers.Add(new PlayerStartSetting { DeviceIndex = 1 });
			Game.Current.CurrentModifier = new Modifier { Enabled = true, RoundDuration = Modifier_DefaultOneToTenUnlimited.One };
			Frame f = Start(new RoundSettings { LevelMode = LevelMode.Controller });
			List<RoundState> states = new List<RoundState> { f.Global->Round.State };
			for (int i = 0; i < 70 * _world.Session.SessionConfig.UpdateFPS && _changes.Count == 0; i++)
			{
				Tick();
				if (states[states.Count - 1] != f.Global->Round.State) states.Add(f.Global->Round.State);
			}

			Assert.Equal(new[] { RoundState.AllPlayersReady, RoundState.IntroTextActive, RoundState.Running, RoundState.Transition, RoundState.OutroActive, RoundState.LevelOver }, states);
			Assert.Equal(RoundState.Running, RoundState.Started);
			Assert.Equal(new[] { EGameState.LevelSelection }, _changes);
			Assert.InRange(f.Global->Time.Time.AsFloat, 65f, 65.1f);
		}

		[Fact]
		public unsafe void CharacterSelectionMovesOnToLevelSelectionOnceAllJoinedPlayersAreReady()
		{
			List<(int, int)> rooms = new List<(int, int)>();
			int finished = 0;
			Action<EventOnCharacterSelectionConnected, IDeterministicGame> onConnected = (e, game) => rooms.Add((e.RoomID, e.PlayerID));
			Action<EventOnCharacterSelelectedFinished, IDeterministicGame> onFinished = (e, game) => finished++;
			EventOnCharacterSelectionConnected.OnRaisedFromGame += onConnected;
			EventOnCharacterSelelectedFinished.OnRaisedFromGame += onFinished;
			try
			{
				Frame f = Start(new RoundSettings { LevelMode = LevelMode.Versus, CharacterSelection = true });
				int[] players = _world.Session.LocalPlayerIndices;
				_world.Session.SendCommand(players[0], new CharacterSelectionConnectedCommand("Tester", players));
				Tick();
				PlayerStartSetting setting = new PlayerStartSetting { DeviceIndex = 0, TeamID = 0, BaseSkinID = 1, ColorID = 2 };
				_world.QuantumGame.SendCommand(players[0], new CharacterSelectionChange(CharacterSelectionState.Ready, setting));
				_world.QuantumGame.SendCommand(players[1], new CharacterSelectionChange(CharacterSelectionState.Selected, setting));
				Seconds(3);

				Assert.Equal(new[] { (0, 0), (1, 1), (2, 2), (3, 3), (4, 4) }, rooms);
				Assert.Equal(RoundState.CharacterSelection, f.Global->Round.State);
				Assert.Equal(SelectionState.Selecting, f.Global->CharacterSelection.State);
				Assert.Equal(0, finished);

				_world.QuantumGame.SendCommand(players[1], new CharacterSelectionChange(CharacterSelectionState.Ready, setting));
				Tick();
				Assert.Equal(1, finished);
				Assert.Equal(SelectionState.AllReady, f.Global->CharacterSelection.State);
				Assert.Empty(_changes);

				Seconds(3);
				Assert.Equal(new[] { EGameState.LevelSelection }, _changes);
				Assert.True(f.Global->Round.LevelSelection);
			}
			finally
			{
				EventOnCharacterSelectionConnected.OnRaisedFromGame -= onConnected;
				EventOnCharacterSelelectedFinished.OnRaisedFromGame -= onFinished;
			}
		}

		[Fact]
		public unsafe void ClickingALevelMovesOnToPlay()
		{
			Frame f = ToLevelSelection(new RoundSettings());
			Assert.Equal(0, f.Global->LevelSelection.CurrentSelection);

			Click(1);

			Assert.Equal(1, f.Global->LevelSelection.CurrentSelection);
			Assert.Equal(CursorState.Click, f.Global->LevelSelection.Cursor);
			Assert.Equal(new[] { EGameState.LevelSelection, EGameState.Play }, _changes);
		}

		[Fact]
		public unsafe void StoryModeAsksForAnUnlockedDifficultyBeforePlay()
		{
			SaveData.UnlockStatus = new[] { 0, 0 };
			foreach (Quantum.Retimed.Assets.Level level in GameSettings.Instance.LevelSettings.Levels) level.StoryModeMap = true;
			Frame f = ToLevelSelection(new RoundSettings { RoundMode = RoundMode.StoryPreparation });

			Click(0);
			Assert.Equal(ButtonInteraction.Gameplay, f.Global->LevelSelection.ButtonInteraction);
			Click(1);
			Assert.Equal(1, f.Global->LevelSelection.CurrentDifficultySelection);
			Assert.Equal(new[] { EGameState.LevelSelection }, _changes);

			Click(0);
			Assert.Equal(new[] { EGameState.LevelSelection, EGameState.Play }, _changes);
		}

		[Fact]
		public unsafe void ChampionshipTeamsBanInTurnBeforeTheLastChoiceMovesOnToPlay()
		{
			GameSettings.Instance.LevelSettings.Levels = new[] { new Quantum.Retimed.Assets.Level(), new Quantum.Retimed.Assets.Level(), new Quantum.Retimed.Assets.Level(), new Quantum.Retimed.Assets.Level() };
			Frame f = ToLevelSelection(new RoundSettings { RoundMode = RoundMode.Championship, PlayedLevels = new[] { 3, 1, 2, 0, 0, 0 } });
			Assert.True(f.Global->LevelSelection.Banning);
			Assert.Equal(0, f.Global->LevelSelection.ActiveTeam);

			Click(2);
			Assert.False(f.Global->LevelSelection.Banning);
			Assert.Equal(1, f.Global->LevelSelection.ActiveTeam);
			Assert.Equal(new[] { EGameState.LevelSelection }, _changes);
		}
	}
}
