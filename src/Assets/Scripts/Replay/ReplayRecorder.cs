/*
 * Records replays of live play. While the active world is in the Play state, has recorded inputs
 * and isn't itself a replay file, the recorder keeps that game and saves it once play stops or
 * another game becomes active. Save packs the recorded inputs into one frame per tick and hands
 * them, with copied round settings, to a ReplayWriter. Load reads that frame format back into an
 * input history and builds a ReplayFile set up for replay playback. Settings move between the two
 * RoundSettings types by matching public field names and types.
 */
using System.Collections.Generic;
using System.Text;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;

public class ReplayRecorder : MonoBehaviour
{
	QuantumGame _game;

	void LateUpdate()
	{
		QuantumWorld world = Game.Current?.ActiveWorld;
		bool playing = world?.QuantumGame?.RecordedInputs != null && Game.Current.MainState.State == EGameState.Play && world.Settings.LevelMode != LevelMode.ReplayFile;
		// Saving comes first, so on a switch between games the old one is saved before the new one
		// is tracked in the same frame.
		if (_game != null && (!playing || world.QuantumGame != _game))
		{
			Save(_game);
			_game = null;
		}
		if (playing && _game == null)
			_game = world.QuantumGame;
	}

	public static void Save(QuantumGame game)
	{
		ReplayWriter.SaveReplay(game);
		ReplayWriter writer = ReplayWriter.CreateNewReplayStream();
		if (writer == null)
			return;

		int fps = game.Session.SessionConfig.UpdateFPS;
		Buffer frame = new Buffer(Replay.FRAME_BUFFER_SIZE);
		DeterministicTickInput[] inputs = game.RecordedInputs.ExportToList();
		// Groups consecutive inputs that share a tick into one frame: fps and tick, then per input
		// the player index and flags cut to one byte, game and UI data, and length-prefixed
		// command type and command bytes.
		for (int i = 0; i < inputs.Length;)
		{
			int tick = inputs[i].Tick;
			frame.Clear();
			frame.WriteInt32(fps);
			frame.WriteInt32(tick);
			for (; i < inputs.Length && inputs[i].Tick == tick; i++)
			{
				DeterministicTickInput input = inputs[i];
				frame.WriteByte((byte)input.PlayerIndex);
				frame.WriteInt64((long)input.Input.GameData);
				frame.WriteInt64((long)input.Input.UIData);
				frame.WriteByte((byte)input.Flags);
				WriteBytes(frame, input.CommandType == null ? null : Encoding.UTF8.GetBytes(input.CommandType));
				WriteBytes(frame, input.Command);
			}
			// The frame time is in seconds: tick 120 at 60 fps is stored as 2.
			writer.AddFrame(frame, tick / (float)fps);
		}

		DepricatedRetimed.RoundSettings settings = new DepricatedRetimed.RoundSettings();
		Copy(game.Session.RuntimeConfig.RoundSettings, settings);
		// The total length is the last input's tick in seconds, or 0 when nothing was recorded.
		writer.Finalize(settings, inputs.Length > 0 ? inputs[inputs.Length - 1].Tick / (float)fps : 0);
	}

	public static ReplayFile Load(DepricatedRetimed.ReplayReader reader, DepricatedRetimed.RoundSettings settings)
	{
		List<DeterministicTickInput> inputs = new List<DeterministicTickInput>();
		Buffer frame = new Buffer(Replay.FRAME_BUFFER_SIZE);
		// 60 is kept only when there are no frames; otherwise the last frame's fps is used.
		int fps = 60;
		for (reader.FrameIndex = 0; !reader.EndReached(); reader.FrameIndex++)
		{
			frame.Clear();
			reader.ReadFrame(frame);
			// Parsing starts from the first byte and reads inputs until the frame's Length.
			frame.Index = 0;
			fps = frame.ReadInt32();
			int tick = frame.ReadInt32();
			while (frame.Index < frame.Length)
			{
				DeterministicTickInput input = new DeterministicTickInput { Tick = tick, PlayerIndex = frame.ReadByte() };
				input.Input.GameData = (ulong)frame.ReadInt64();
				input.Input.UIData = (ulong)frame.ReadInt64();
				input.Flags = (DeterministicInputFlags)frame.ReadByte();
				byte[] type = ReadBytes(frame);
				input.CommandType = type == null ? null : Encoding.UTF8.GetString(type);
				input.Command = ReadBytes(frame);
				inputs.Add(input);
			}
		}
		// Leaves the reader on the first frame after the scan.
		reader.FrameIndex = 0;

		RoundSettings roundSettings = new RoundSettings();
		Copy(settings, roundSettings);
		// Marking the settings as ReplayFile keeps LateUpdate from recording the playback again.
		roundSettings.LevelMode = LevelMode.ReplayFile;
		return new ReplayFile
		{
			DeterministicConfig = new DeterministicSessionConfig { UpdateFPS = fps },
			RuntimeConfig = new RuntimeConfig
			{
				RoundSettings = roundSettings,
				Map = new MapLink { Guid = Game.Assets.LevelSettings.Levels[settings.LevelIndex].GUID },
				SimulationConfig = new SimulationConfigLink { Guid = DB.FindAllAssets<SimulationConfig>()[0].Guid }
			},
			InputHistory = inputs.ToArray()
		};
	}

	/// <summary>
	/// Copies public instance fields whose name and type match on both objects; any other field is
	/// skipped, and properties are not touched.
	/// </summary>
	static void Copy(object from, object to)
	{
		foreach (var field in from.GetType().GetFields())
		{
			var target = to.GetType().GetField(field.Name);
			if (target != null && target.FieldType == field.FieldType && !field.IsStatic)
				target.SetValue(to, field.GetValue(from));
		}
	}

	/// <summary>
	/// A length of -1 marks null, so it stays distinct from an empty array.
	/// </summary>
	static void WriteBytes(Buffer buffer, byte[] bytes)
	{
		buffer.WriteInt32(bytes == null ? -1 : bytes.Length);
		if (bytes != null)
			buffer.WriteBytes(bytes, 0, bytes.Length);
	}

	static byte[] ReadBytes(Buffer buffer)
	{
		int length = buffer.ReadInt32();
		if (length < 0)
			return null;
		byte[] bytes = new byte[length];
		System.Array.Copy(buffer.Data, buffer.Index, bytes, 0, length);
		buffer.Index += length;
		return bytes;
	}
}
