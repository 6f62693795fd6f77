// Stand-in for the game's Quantum round system: countdown and intro to a running round, players moving, the round ending by the round timer, then transition, outro and level over leading on to level selection; pause and resume by command.
using Photon.Deterministic;
using Quantum.Retimed.Assets;

namespace Quantum
{
	internal static unsafe class RoundSimulation
	{
		private static readonly FP CountdownEnd = 2, IntroEnd = 3, TransitionDuration = 3, OutroDuration = 2, ResumeDuration = 3;

		public static void Start(Frame f)
		{
			f.Global->Round.State = RoundState.AllPlayersReady;
		}

		public static void Update(Frame f, SimulationState state)
		{
			if (state.ResumeIn > 0)
			{
				state.ResumeIn -= f.Global->Time.DeltaTime;
				if (state.ResumeIn <= 0) UnPause(f, state);
			}

			RoundGlobals* round = &f.Global->Round;
			FP time = f.Global->Time.Time;
			switch (round->State)
			{
				case RoundState.AllPlayersReady:
					if (time >= CountdownEnd) round->State = RoundState.IntroTextActive;
					break;
				case RoundState.IntroTextActive:
					if (time >= IntroEnd) round->State = RoundState.Running;
					break;
				case RoundState.Running:
					PlayerSimulation.Move(f);
					if (!f.RuntimeConfig.RoundSettings.StationaryCam) Retimed.Systems.CameraSystem.UpdateCameraPositionAndVelocity(f, &f.Global->CameraMovement, f.RuntimeConfig.RoundSettings.FollowFirstPlayer, f.Global->Time.DeltaTime);
					if (IsOver(f)) SetState(f, state, RoundState.Transition, TransitionDuration);
					break;
				case RoundState.Transition:
					if (time >= state.PhaseEnd) SetState(f, state, RoundState.OutroActive, OutroDuration);
					break;
				case RoundState.OutroActive:
					if (time < state.PhaseEnd) break;
					round->State = RoundState.LevelOver;
					LevelSelectionSimulation.Start(f, state);
					f.Events.Add(new EventOnGameStateChange { NewState = EGameState.LevelSelection });
					break;
			}
		}

		public static void Pause(Frame f, SimulationState state, bool pause)
		{
			if (pause)
			{
				f.Global->Time.TimeScale = FP._0;
				state.ResumeIn = FP._0;
				f.Events.Add(new EventPause { Type = PauseType.PauseOverlay });
			}
			else if (f.Global->Time.TimeScale == FP._0 && state.ResumeIn <= 0)
			{
				state.ResumeIn = ResumeDuration;
				f.Events.Add(new EventPause { Type = PauseType.Resume });
			}
		}

		public static void UnPause(Frame f, SimulationState state)
		{
			if (f.Global->Time.TimeScale != FP._0) return;
			state.ResumeIn = FP._0;
			f.Global->Time.TimeScale = FP._1;
			f.Events.Add(new EventPause { Type = PauseType.UnPause });
		}

		private static bool IsOver(Frame f)
		{
			RoundSettings settings = f.RuntimeConfig.RoundSettings;
			FP limit = settings.RoundTimer ? settings.RoundTimerLength : (FP)(f.Global->Modifier.RoundDuration.Value() * 60);
			return !settings.StoryMode && limit > 0 && f.Global->Time.Time >= limit;
		}

		private static void SetState(Frame f, SimulationState state, RoundState next, FP duration)
		{
			f.Global->Round.State = next;
			state.PhaseEnd = f.Global->Time.Time + duration;
		}
	}
}
