// Stand-in for the game's Quantum simulation (its systems are not in the first commit): runs each tick from the session, starts the camera from the map's level data, answers the commands the Unity side sends and hands the rest to the round, character and level selection stand-ins.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Photon.Deterministic;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;

namespace Quantum
{
	public static partial class SimulationHook
	{
		static unsafe partial void Simulate(Frame f) => SimulationStandIn.Update(f);
	}

	internal sealed class SimulationState
	{
		public bool Started;
		public ulong[] PreviousUI;
		public int[] Rooms;
		public CharacterSelectionState[] Selections;
		public string[] Names;
		public readonly List<int> Banned = new List<int>();
		public FP PhaseEnd;
		public FP ResumeIn;

		public SimulationState(int playerCount)
		{
			PreviousUI = new ulong[playerCount];
			Rooms = new int[playerCount];
			Selections = new CharacterSelectionState[playerCount];
			Names = new string[playerCount];
			for (int i = 0; i < playerCount; i++) Rooms[i] = -1;
		}
	}

	internal static unsafe class SimulationStandIn
	{
		private static readonly ConditionalWeakTable<Frame, SimulationState> States = new ConditionalWeakTable<Frame, SimulationState>();

		public static void Update(Frame f)
		{
			SimulationState state = States.GetValue(f, frame => new SimulationState(frame.PlayerCount));
			RoundSettings settings = f.RuntimeConfig.RoundSettings;
			if (!state.Started)
			{
				state.Started = true;
				f.Global->Modifier = settings.Modifiers;
				if (f.RuntimeConfig.Map.Instance?.UserAsset.Instance is LevelData level)
					f.Global->CameraMovement.DefaultPosition.CameraPosition = f.Global->CameraMovement.CurrentPosition.CameraPosition = level.DefaultPosition;
				if (settings.CharacterSelection) CharacterSelectionSimulation.Start(f);
				else RoundSimulation.Start(f);
			}

			for (int player = 0; player < f.PlayerCount; player++) Answer(f, state, player, f.GetPlayerCommand(player));

			if (f.Global->Round.LevelSelection) LevelSelectionSimulation.Update(f, state);
			else if (!settings.CharacterSelection) RoundSimulation.Update(f, state);
			else CharacterSelectionSimulation.Update(f, state);

			for (int player = 0; player < f.PlayerCount; player++) state.PreviousUI[player] = f.GetPlayerInput(player)->UIData;
			f.Events.Add(new EventOnFrameCalculated());
		}

		private static void Answer(Frame f, SimulationState state, int player, DeterministicCommand command)
		{
			switch (command)
			{
				case PlayerSpawnCommand spawn:
					if (PlayerSimulation.Apply(f, state, player, spawn.Settings, player) != null) f.Events.Add(new EventOnPlayerSpawned { Player = player });
					break;
				case CharacterSelectionConnectedCommand connected:
					CharacterSelectionSimulation.Connect(f, state, connected);
					break;
				case CharacterSelectionChange change:
					CharacterSelectionSimulation.Change(f, state, player, change);
					break;
				case QuickChatCommand chat:
					f.Events.Add(new EventOnNewChatEntry { Player = player, Type = chat.Type });
					break;
				case PauseCommand pause:
					RoundSimulation.Pause(f, state, pause.Pause);
					break;
				case GoBackToCharacterSelectionCommand _:
					RoundSimulation.UnPause(f, state);
					f.Events.Add(new EventOnGameStateChange { NewState = EGameState.CharacterSelection });
					break;
				case GoBackToLevelSelectionCommand _:
					RoundSimulation.UnPause(f, state);
					LevelSelectionSimulation.Start(f, state);
					f.Events.Add(new EventOnGameStateChange { NewState = EGameState.LevelSelection });
					break;
			}
		}
	}
}
