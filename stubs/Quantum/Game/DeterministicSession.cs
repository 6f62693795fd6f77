// Stand-in for Photon.Deterministic.DeterministicSession: a local session that runs ticks at UpdateFPS, polls input, runs the simulation hook, raises events, then updates the view; replays read an InputProvider.
using System.Collections.Generic;
using System.Diagnostics;
using Quantum;
using Quantum.Retimed.Assets;

namespace Photon.Deterministic
{
    public class DeterministicSessionStats
    {
        /// <summary>
        /// This is never set in this stub, so it stays 0.
        /// </summary>
        public int Ping;
    }

    public class DeterministicSession
    {
        private const int MAX_TICKS_PER_UPDATE = 10;

        public readonly DeterministicSessionConfig SessionConfig;
        public readonly RuntimeConfig RuntimeConfig;
        public readonly LevelMode Mode;
        public readonly DeterministicSessionStats Stats = new DeterministicSessionStats();
        public int[] LocalPlayerIndices { get; private set; } = new int[0];
        public string UserId { get; private set; }

        private readonly QuantumGame _game;
        private readonly InputProvider _replay;
        private readonly Queue<DeterministicCommand>[] _commands;
        private readonly Stopwatch _clock = new Stopwatch();
        private double _accumulator;
        private bool _started;
        private bool _destroyed;

        /// <summary>
        /// Current, Verified and Predicted all share one frame here, so there is no prediction or
        /// rollback as in a networked Quantum session.
        /// </summary>
        public Frame FrameVerified => _game.Frames.Verified;
        public bool IsReplayFinished => _replay != null && FrameVerified != null && !_replay.CanSimulate(FrameVerified.Number + 1);

        public DeterministicSession(LevelMode mode, byte[] runtimeConfig, DeterministicSessionConfig sessionConfig, QuantumGame game,
            QuantumNetworkCommunicator communicator, InputProvider replayProvider, IDeterministicGame platform)
        {
            Mode = mode;
            RuntimeConfig = Quantum.RuntimeConfig.FromByteArray(runtimeConfig);
            SessionConfig = sessionConfig;
            _game = game;
            _replay = replayProvider;
            _commands = new Queue<DeterministicCommand>[sessionConfig.PlayerCount];
            for (int i = 0; i < _commands.Length; i++) _commands[i] = new Queue<DeterministicCommand>();
            game.Session = this;
        }

        public void Join(string userId, int localPlayers)
        {
            UserId = userId;
            int count = System.Math.Max(0, System.Math.Min(localPlayers, SessionConfig.PlayerCount));
            LocalPlayerIndices = new int[count];
            // Local players take indices 0 upward at once, without the server assigning player
            // slots.
            for (int i = 0; i < count; i++) LocalPlayerIndices[i] = i;
        }

        public void SendCommand(int player, DeterministicCommand command)
        {
            if (command != null && player >= 0 && player < _commands.Length) _commands[player].Enqueue(command);
        }

        public void Update()
        {
            double elapsed = _clock.Elapsed.TotalSeconds;
            _clock.Restart();
            Update(_started ? elapsed : 0);
        }

        public unsafe void Update(double deltaTime)
        {
            if (_destroyed) return;
            if (!_started)
            {
                _started = true;
                Frame frame = new Frame(RuntimeConfig, SessionConfig.PlayerCount);
                frame.Global->Time.TimeScale = FP._1;
                _game.Start(frame, RuntimeConfig.RecordingFlags);
            }

            double step = 1.0 / SessionConfig.UpdateFPS;
            _accumulator += deltaTime;
            int ticks = 0;
            while (_accumulator >= step && !IsReplayFinished && !_destroyed)
            {
                _accumulator -= step;
                Tick(_game.Frames.Current);
                if (++ticks == MAX_TICKS_PER_UPDATE)
                {
                    _accumulator = System.Math.Min(_accumulator, step);
                    break;
                }
            }

            if (!_destroyed) _game.Callbacks.UpdateView(_game);
        }

        private unsafe void Tick(Frame f)
        {
            f.Number++;
            for (int player = 0; player < f.PlayerCount; player++)
            {
                Input input = default;
                DeterministicInputFlags flags = DeterministicInputFlags.PlayerNotPresent;
                DeterministicCommand command = null;
                if (_replay != null)
                {
                    DeterministicTickInput recorded = _replay.GetInput(f.Number, player);
                    if (recorded != null)
                    {
                        input = recorded.Input;
                        flags = recorded.Flags;
                        command = recorded.GetCommand();
                    }
                }
                else
                {
                    if (System.Array.IndexOf(LocalPlayerIndices, player) >= 0)
                    {
                        Tuple<Input, DeterministicInputFlags> polled = _game.Callbacks.PollInput(_game, player);
                        input = polled.Item0;
                        flags = polled.Item1;
                    }
                    // A queued command runs on the very next tick rather than after a network
                    // round trip.
                    if (_commands[player].Count > 0) command = _commands[player].Dequeue();
                }

                f.SetPlayerInput(player, input);
                f.SetPlayerCommand(player, command);

                if (_game.RecordedInputs != null)
                {
                    DeterministicTickInput tickInput = new DeterministicTickInput { Tick = f.Number, PlayerIndex = player, Input = input, Flags = flags };
                    tickInput.SetCommand(command);
                    _game.RecordedInputs.InsertInput(tickInput);
                }
            }

            FP deltaTime = FP._1 / SessionConfig.UpdateFPS;
            f.Global->Time.DeltaTime = deltaTime;
            f.Global->Time.Time += deltaTime * f.Global->Time.TimeScale;

            SimulationHook.Run(f);

            for (int player = 0; player < f.PlayerCount; player++) f.SetPlayerCommand(player, null);
            _game.OnFrameSimulated(f);

            EventBase[] events = f.Events.ToArray();
            f.Events.Clear();
            foreach (EventBase e in events) e.Raise(_game);
        }

        public void Destroy()
        {
            if (_destroyed) return;
            _destroyed = true;
            _game.Stop();
        }
    }
}
