// Stand-in for the Quantum 1.x Unity glue: QuantumGame (frames, local players, commands, recording and export of replays and checksums) and the simulation hook.
using System.Collections.Generic;
using System.IO;
using Photon.Deterministic;

namespace Quantum
{
    public static partial class SimulationHook
    {
        public static void Run(Frame f) => Simulate(f);

        static unsafe partial void Simulate(Frame f);
    }

    public class QuantumGame : IDeterministicGame
    {
        public sealed class FrameContainer
        {
            public Frame Current;
            public Frame Verified;
            public Frame Predicted;
        }

        public readonly QuantumGameCallbacks Callbacks;
        public readonly FrameContainer Frames = new FrameContainer();
        public DeterministicSession Session { get; internal set; }
        public ChecksumFile RecordedChecksums { get; private set; }
        public InputProvider RecordedInputs { get; private set; }

        private readonly Dictionary<int, RuntimePlayer> _playerData = new Dictionary<int, RuntimePlayer>();
        private Dictionary<int, ulong> _expectedChecksums;
        private int _stoppedAtFrame;

        public QuantumGame(QuantumGameCallbacks callbacks)
        {
            Callbacks = callbacks;
        }

        public bool PlayerIsLocal(PlayerRef player) => System.Array.IndexOf(GetLocalPlayers(), (int)player) >= 0;

        public int[] GetLocalPlayers() => Session?.LocalPlayerIndices ?? new int[0];

        public void SendCommand(DeterministicCommand command)
        {
            int[] local = GetLocalPlayers();
            if (local.Length > 0) SendCommand(local[0], command);
        }

        public void SendCommand(int player, DeterministicCommand command) => Session?.SendCommand(player, command);

        /// <summary>
        /// The data is stored locally by player index instead of being sent through the session as
        /// Quantum does.
        /// </summary>
        public void SendPlayerData(int player, RuntimePlayer data) => _playerData[player] = data;

        public void StartVerifyingChecksums(ChecksumFile checksums)
        {
            _expectedChecksums = new Dictionary<int, ulong>();
            foreach (ChecksumFile.ChecksumEntry entry in checksums.Checksums) _expectedChecksums[entry.Frame] = entry.Checksum;
        }

        internal void Start(Frame frame, RecordingFlags flags)
        {
            Frames.Current = Frames.Verified = Frames.Predicted = frame;
            RecordedInputs = (flags & RecordingFlags.Input) != 0 ? new InputProvider(frame.PlayerCount) : null;
            RecordedChecksums = (flags & RecordingFlags.Checksums) != 0 ? new ChecksumFile() : null;
            Callbacks.GameStart(this);
            foreach (QuantumCallbacks callbacks in QuantumCallbacks.Instances.ToArray()) callbacks.OnGameStart(this);
        }

        internal void OnFrameSimulated(Frame frame)
        {
            if (RecordedChecksums == null && _expectedChecksums == null) return;
            ulong checksum = frame.CalculateChecksum();
            RecordedChecksums?.Checksums.Add(new ChecksumFile.ChecksumEntry { Frame = frame.Number, Checksum = checksum });
            if (_expectedChecksums != null && _expectedChecksums.TryGetValue(frame.Number, out ulong expected) && expected != checksum)
            {
                Log.Error($"Checksum mismatch in frame {frame.Number}: expected {expected}, got {checksum}");
            }
        }

        internal void Stop()
        {
            Frame frame = Frames.Current;
            _stoppedAtFrame = Frames.Verified?.Number ?? _stoppedAtFrame;
            Frames.Current = Frames.Verified = Frames.Predicted = null;
            frame?.Dispose();
            Callbacks.Dispose();
        }

        public static void ExportRecordedReplay(QuantumGame game, Stream stream, JsonReplaySerializer serializer)
        {
            serializer.Save(stream, new ReplayFile
            {
                DeterministicConfig = game.Session.SessionConfig,
                RuntimeConfig = game.Session.RuntimeConfig,
                InputHistory = game.RecordedInputs?.ExportToList() ?? new DeterministicTickInput[0],
                Length = game.Frames.Verified?.Number ?? game._stoppedAtFrame
            });
        }

        /// <summary>
        /// This writes only the asset database and ignores directory and the nav mesh buffer size,
        /// which Quantum uses to export nav mesh data.
        /// </summary>
        public static void ExportDatabase(Stream stream, JsonReplaySerializer serializer, string directory, int navMeshSerializationBufferSize)
        {
            serializer.Save(stream, DB.Assets);
        }

        public static void ExportRecordedChecksums(QuantumGame game, Stream stream, JsonReplaySerializer serializer)
        {
            serializer.Save(stream, game.RecordedChecksums);
        }
    }
}
