// Stand-in for Photon Quantum 1.x replays: InputProvider (per-tick inputs), ReplayFile, ChecksumFile, JSON serializer (Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Photon.Deterministic;

namespace Quantum
{
	public class InputProvider
	{
		readonly SortedDictionary<int, DeterministicTickInput[]> _ticks = new SortedDictionary<int, DeterministicTickInput[]>();

		public InputProvider(int playerCount) { PlayerCount = playerCount; }

		public int PlayerCount { get; }
		public int MaxTick { get; private set; } = -1;

		public bool CanSimulate(int tick) => tick <= MaxTick;

		public void InsertInput(DeterministicTickInput input)
		{
			if (!_ticks.TryGetValue(input.Tick, out DeterministicTickInput[] set)) _ticks[input.Tick] = set = new DeterministicTickInput[PlayerCount];
			set[input.PlayerIndex] = input;
			MaxTick = Math.Max(MaxTick, input.Tick);
		}

		public DeterministicTickInput GetInput(int tick, int playerIndex) => _ticks.TryGetValue(tick, out DeterministicTickInput[] set) ? set[playerIndex] : null;

		public void ImportFromList(IEnumerable<DeterministicTickInput> inputs)
		{
			foreach (DeterministicTickInput input in inputs) InsertInput(input);
		}

		public DeterministicTickInput[] ExportToList() => _ticks.Values.SelectMany(s => s).Where(i => i != null).ToArray();
	}

	[Serializable]
	public class ReplayFile
	{
		public DeterministicSessionConfig DeterministicConfig;
		public RuntimeConfig RuntimeConfig;
		public DeterministicTickInput[] InputHistory;
		public int Length;
	}

	[Serializable]
	public class ChecksumFile
	{
		[Serializable]
		public struct ChecksumEntry
		{
			public int Frame;
			public ulong Checksum;
		}

		public List<ChecksumEntry> Checksums = new List<ChecksumEntry>();
	}

	public static class JsonSerializer
	{
		public static void Serialize(Stream stream, object value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, Utils.JsonUtils.Settings));
			stream.Write(bytes, 0, bytes.Length);
		}

		public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, Utils.JsonUtils.Settings);
	}

	public class JsonReplaySerializer : IDisposable
	{
		public T LoadFrom<T>(string json) => JsonSerializer.Deserialize<T>(json);
		public void Save(Stream stream, object value) => JsonSerializer.Serialize(stream, value);
		public void Dispose() { }
	}
}

namespace Quantum.Utils
{
	public static class JsonUtils
	{
		class FieldsResolver : DefaultContractResolver
		{
			protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type type) => type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Cast<System.Reflection.MemberInfo>().ToList();
		}

		class Binder : ISerializationBinder
		{
			public Type BindToType(string assemblyName, string typeName) => typeof(AssetObject).Assembly.GetType(typeName, true);
			public void BindToName(Type type, out string assemblyName, out string typeName) { assemblyName = null; typeName = type.FullName; }
		}

		public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			Formatting = Formatting.Indented,
			TypeNameHandling = TypeNameHandling.Auto,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			SerializationBinder = new Binder(),
			ContractResolver = new FieldsResolver()
		};
	}
}
