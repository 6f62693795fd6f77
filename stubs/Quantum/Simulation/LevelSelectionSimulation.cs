// Stand-in for the game's Quantum level selection system: the joined players move the cursor over the active levels (or difficulties in story mode), press and click; championship teams take turns banning from the round's random levels; a final click moves on to play.
using Photon.Deterministic;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Systems;

namespace Quantum
{
	internal static unsafe class LevelSelectionSimulation
	{
		private const int DIFFICULTIES = 3;
		private const int CHAMPIONSHIP_LEVELS = 3;

		public static void Start(Frame f, SimulationState state)
		{
			RoundSettings settings = f.RuntimeConfig.RoundSettings;
			LevelSelectionGlobals* selection = &f.Global->LevelSelection;
			f.Global->Round.LevelSelection = true;
			*selection = default;
			state.Banned.Clear();
			selection->CurrentSelection = settings.RoundMode == RoundMode.OnlineOnly ? settings.PlayedLevels[settings.NumberOfRoundsPlayed] : Next(settings, state, -1, 1);
			selection->CurrentDifficultySelection = settings.StoryModeDifficulty;
			selection->ActiveTeam = -1;
			if (settings.RoundMode == RoundMode.Championship)
			{
				selection->ActiveTeam = NextTeam(f, int.MinValue);
				selection->Banning = true;
			}
		}

		public static void Update(Frame f, SimulationState state)
		{
			PlayerIterator it = f.GetAllPlayers();
			while (it.Next())
			{
				int team = f.Global->LevelSelection.ActiveTeam;
				if (team != -1 && it.Current->TeamID.ID != team) continue;
				int player = (int)it.Current->Fields.PlayerRef;
				Input* raw = f.GetPlayerInput(player);
				if (Handle(f, state, UsableInput.Decode(raw->GameData, raw->UIData), UsableInput.Decode(0, state.PreviousUI[player]))) return;
			}
		}

		private static bool Handle(Frame f, SimulationState state, UsableInput input, UsableInput previous)
		{
			RoundSettings settings = f.RuntimeConfig.RoundSettings;
			LevelSelectionGlobals* selection = &f.Global->LevelSelection;
			bool levels = selection->ButtonInteraction == ButtonInteraction.Level;
			bool confirmDown = input.Confirm && !previous.Confirm;

			int target = levels ? selection->CurrentSelection : selection->CurrentDifficultySelection;
			int step = input.NavigateRight && !previous.NavigateRight || input.NavigateDown && !previous.NavigateDown ? 1
				: input.NavigateLeft && !previous.NavigateLeft || input.NavigateUp && !previous.NavigateUp ? -1 : 0;
			if (!input.ControllerMode && input.MouseIndex >= 0 && (input.MouseMoved || confirmDown)) target = input.MouseIndex;
			else if (step != 0) target = levels ? Next(settings, state, target, step) : System.Math.Clamp(target + step, 0, DIFFICULTIES - 1);

			if (levels && target != selection->CurrentSelection && Selectable(settings, state, target))
			{
				selection->CurrentSelection = target;
				selection->Cursor = CursorState.Idle;
			}
			else if (!levels && target != selection->CurrentDifficultySelection && target >= 0 && target < DIFFICULTIES)
			{
				selection->CurrentDifficultySelection = target;
				selection->Cursor = CursorState.Idle;
			}

			if (!levels && input.Abort && !previous.Abort)
			{
				selection->ButtonInteraction = ButtonInteraction.Level;
				selection->Cursor = CursorState.Idle;
				return false;
			}

			if (confirmDown) selection->Cursor = CursorState.Press;
			else if (!input.Confirm && previous.Confirm && selection->Cursor == CursorState.Press)
			{
				selection->Cursor = CursorState.Click;
				return Click(f, state, settings, selection);
			}
			return false;
		}

		private static bool Click(Frame f, SimulationState state, RoundSettings settings, LevelSelectionGlobals* selection)
		{
			int level = selection->CurrentSelection;
			if (!Selectable(settings, state, level) || LevelSelectionSystem.IsLevelLocked(settings, level, Unlocked(settings, level))) return false;
			if (selection->ButtonInteraction == ButtonInteraction.Gameplay)
			{
				return Unlocked(settings, level) >= selection->CurrentDifficultySelection && MoveOn(f);
			}
			if (settings.RoundMode == RoundMode.StoryPreparation)
			{
				selection->ButtonInteraction = ButtonInteraction.Gameplay;
				return false;
			}
			if (selection->Banning)
			{
				state.Banned.Add(level);
				selection->BannedLevels |= 1 << level;
				selection->Banning = CHAMPIONSHIP_LEVELS - state.Banned.Count > 2;
				selection->ActiveTeam = NextTeam(f, selection->ActiveTeam);
				selection->CurrentSelection = Next(settings, state, level, 1);
				return false;
			}
			return MoveOn(f);
		}

		private static bool MoveOn(Frame f)
		{
			f.Events.Add(new EventOnGameStateChange { NewState = EGameState.Play });
			return true;
		}

		private static bool Selectable(RoundSettings settings, SimulationState state, int level)
		{
			if (!LevelSelectionSystem.IsLevelActive(settings, level) || state.Banned.Contains(level)) return false;
			return settings.RoundMode != RoundMode.Championship || System.Array.IndexOf(settings.PlayedLevels, level, 0, System.Math.Min(CHAMPIONSHIP_LEVELS, settings.PlayedLevels.Length)) >= 0;
		}

		private static int Unlocked(RoundSettings settings, int level) =>
			level >= 0 && level < (settings.LevelUnlockStatus?.Length ?? 0) ? settings.LevelUnlockStatus[level] : 0;

		private static int Next(RoundSettings settings, SimulationState state, int from, int direction)
		{
			int count = GameSettings.Instance.LevelSettings.Levels.Length;
			for (int i = 1; i <= count; i++)
			{
				int index = ((from + direction * i) % count + count) % count;
				if (Selectable(settings, state, index)) return index;
			}
			return -1;
		}

		private static int NextTeam(Frame f, int current)
		{
			int first = int.MaxValue, next = int.MaxValue;
			PlayerIterator it = f.GetAllPlayers();
			while (it.Next())
			{
				int team = it.Current->TeamID.ID;
				first = System.Math.Min(first, team);
				if (team > current) next = System.Math.Min(next, team);
			}
			return next != int.MaxValue ? next : first != int.MaxValue ? first : -1;
		}
	}
}
