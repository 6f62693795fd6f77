// Stand-in for Photon Quantum 1.x Photon.Deterministic infrastructure: session config, input flags, commands, tick inputs, log, Tuple.
using System;

namespace Photon.Deterministic
{
	public struct Tuple<T0, T1>
	{
		public T0 Item0;
		public T1 Item1;

		public Tuple(T0 item0, T1 item1) { Item0 = item0; Item1 = item1; }
	}

	public static class Tuple
	{
		public static Tuple<T0, T1> Create<T0, T1>(T0 item0, T1 item1) => new Tuple<T0, T1>(item0, item1);
	}

	[Flags]
	public enum DeterministicInputFlags : byte
	{
		Repeatable = 1 << 0,
		PlayerNotPresent = 1 << 1,
		ReplacedByServer = 1 << 2,
		Command = 1 << 3
	}

	public interface IDeterministicGame
	{
	}

	public abstract class DeterministicCommand
	{
		public abstract void Serialize(BitStream stream);
	}

	[Serializable]
	public class DeterministicSessionConfig
	{
		public int PlayerCount = 5;
		public int UpdateFPS = 60;
		public int RollbackWindow = 60;
		public int InputDelayMin;
		public int InputDelayMax = 10;
		public int ChecksumInterval;
		public bool LockstepSimulation;
		public bool RunInBackgroundThread;
	}

	public class DeterministicSessionConfigAsset : UnityEngine.ScriptableObject
	{
		static DeterministicSessionConfigAsset _instance;

		public DeterministicSessionConfig Config = new DeterministicSessionConfig();

		public static DeterministicSessionConfigAsset Instance
		{
			get => _instance ??= CreateInstance<DeterministicSessionConfigAsset>();
			set => _instance = value;
		}
	}

	[Serializable]
	public class DeterministicTickInput
	{
		public int Tick;
		public int PlayerIndex;
		public Quantum.Input Input;
		public DeterministicInputFlags Flags;
		public string CommandType;
		public byte[] Command;

		public void SetCommand(DeterministicCommand command)
		{
			if (command == null) { CommandType = null; Command = null; return; }
			var stream = new BitStream { Writing = true };
			command.Serialize(stream);
			CommandType = command.GetType().FullName;
			Command = stream.ToArray();
		}

		public DeterministicCommand GetCommand()
		{
			if (CommandType == null) return null;
			var command = (DeterministicCommand)Activator.CreateInstance(Type.GetType(CommandType, true));
			command.Serialize(new BitStream(Command ?? new byte[0]) { Reading = true });
			return command;
		}
	}

	public static class DeterministicLog
	{
		public static void Init(Action<string> info, Action<string> warn, Action<string> error, Action<Exception> exception) => Quantum.Log.Init(info, warn, error, exception);
	}
}
