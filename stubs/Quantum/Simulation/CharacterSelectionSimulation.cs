// Stand-in for the game's Quantum character selection system: gives connecting players their rooms, keeps each player's choice (skin, sub-skin, colour, team) as a player entity, and once all joined players are ready opens the gates and moves on to level selection.
using Photon.Deterministic;
using Quantum.Retimed.Commands;

namespace Quantum
{
	internal static unsafe class CharacterSelectionSimulation
	{
		private static readonly FP ExitDelay = 2;

		public static void Start(Frame f)
		{
			f.Global->Round.State = RoundState.CharacterSelection;
			f.Global->CharacterSelection.State = SelectionState.Selecting;
		}

		public static void Connect(Frame f, SimulationState state, CharacterSelectionConnectedCommand command)
		{
			foreach (int player in command.PlayerIndices ?? new int[0])
			{
				if (player < 0 || player >= f.PlayerCount) continue;
				int room = System.Array.IndexOf(state.Rooms, player);
				if (room < 0) room = System.Array.IndexOf(state.Rooms, -1);
				if (room < 0 || room >= f.RuntimeConfig.RoundSettings.MaxSlots) continue;
				state.Rooms[room] = player;
				state.Names[player] = command.PlayerName;
				PlayerName name = default;
				name.SetName(command.PlayerName);
				f.Events.Add(new EventOnCharacterSelectionConnected { RoomID = room, PlayerID = player, PlayerName = name });
			}
		}

		public static void Change(Frame f, SimulationState state, int player, CharacterSelectionChange change)
		{
			if (f.Global->CharacterSelection.State != SelectionState.Selecting) return;
			state.Selections[player] = change.State;
			bool joined = change.Setting.DeviceIndex >= 0 && change.State >= CharacterSelectionState.TeamSelection && change.State <= CharacterSelectionState.Ready;
			Player* p = f.GetPlayer(player);
			if (joined) PlayerSimulation.Apply(f, state, player, change.Setting, System.Array.IndexOf(state.Rooms, player));
			else if (p != null) f.Destroy(p->EntityRef);
		}

		public static void Update(Frame f, SimulationState state)
		{
			CharacterSelectionGlobals* selection = &f.Global->CharacterSelection;
			FP time = f.Global->Time.Time;
			if (selection->State == SelectionState.Selecting && AllReady(f, state))
			{
				selection->State = SelectionState.AllReady;
				state.PhaseEnd = time + ExitDelay;
				f.Events.Add(new EventOnCharacterSelelectedFinished());
			}
			else if (selection->State == SelectionState.AllReady && time >= state.PhaseEnd)
			{
				selection->State = SelectionState.Destroying;
				LevelSelectionSimulation.Start(f, state);
				f.Events.Add(new EventOnGameStateChange { NewState = EGameState.LevelSelection });
			}
		}

		private static bool AllReady(Frame f, SimulationState state)
		{
			int ready = 0;
			PlayerIterator it = f.GetAllPlayers();
			while (it.Next())
			{
				if (state.Selections[(int)it.Current->Fields.PlayerRef] != CharacterSelectionState.Ready) return false;
				ready++;
			}
			return ready > 0;
		}
	}
}
