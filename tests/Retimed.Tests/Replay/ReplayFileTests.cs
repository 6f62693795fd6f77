/*
 * Tests the replay file format of the DepricatedRetimed code. It covers delta compression of a
 * frame against a key frame, writing and reading back a whole replay stream, refusing bad files,
 * and frame equality. MakeFrame builds the raw frame layout all the tests share: a 16-byte region
 * holding one int, then an entity count, then each entity's key, byte length and bytes. The
 * compression and equality tests first turn a raw frame into a ReplayFrame with ExtractFrameData.
 * The compressor and the comparator then work against that ReplayFrame.
 */
using System;
using System.IO;
using DepricatedRetimed;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class ReplayFileTests : IDisposable
	{
		public void Dispose() => GameRun.Reset();

		/// <summary>
		/// The singleton int is written into its own buffer and added through WriteRegion, ahead of
		/// the entity list.
		/// </summary>
		static Buffer MakeFrame(int singleton, params (int key, byte[] data)[] entities)
		{
			Buffer frame = new Buffer(Replay.FRAME_BUFFER_SIZE);
			Buffer singletonData = new Buffer(16);
			singletonData.WriteInt32(singleton);
			frame.WriteRegion(singletonData);
			frame.WriteInt32(entities.Length);
			foreach (var (key, data) in entities)
			{
				frame.WriteInt32(key);
				frame.WriteInt32(data.Length);
				frame.WriteBytes(data, 0, data.Length);
			}
			return frame;
		}

		[Fact]
		public void FrameCompressedAgainstKeyFrameDecompressesToTheSameBytes()
		{
			Buffer key = MakeFrame(7, (1, new byte[] { 1, 2, 3, 4, 5, 6 }), (2, new byte[] { 9, 9 }));
			// Compared with the key frame, entity 1 has one byte changed and one appended, entity
			// 3 is inserted, and entity 2 has a byte changed and moves later. The delta therefore
			// covers edits, growth, a new entity and reordering.
			Buffer next = MakeFrame(8, (1, new byte[] { 1, 2, 0, 4, 5, 6, 7 }), (3, new byte[] { 5 }), (2, new byte[] { 9, 8 }));
			Replay replay = new Replay();
			ReplayFrame reference = new ReplayFrame(Replay.FRAME_BUFFER_SIZE);
			replay.ExtractFrameData(key, 0, key.Length, ref reference);

			Buffer compressed = new Buffer(Replay.FRAME_BUFFER_SIZE);
			Replay.CompressFrame(compressed, next, reference);
			Buffer restored = new Buffer(Replay.FRAME_BUFFER_SIZE);
			Replay.DecompressFrame(restored, compressed, 0, compressed.Length, reference);

			// The round trip must be byte-exact, and the compressed form must be smaller than the
			// raw frame.
			Assert.True(restored.Equal(next));
			Assert.True(compressed.Length < next.Length);
		}
	
		[Fact]
		public void StreamWrittenByTheWriterIsReadBackWithHeaderSettingsChunksAndSeeking()
		{
			GameRun.Boot();
			ReplayWriter writer = ReplayWriter.CreateNewReplayStream();
			// Writes 75 frames 0.1 s apart, each holding only its index as the singleton, so frame
			// i sits at time i × 0.1.
			for (int i = 0; i < 75; i++)
				writer.AddFrame(MakeFrame(i), i * 0.1f);
			DepricatedRetimed.RoundSettings written = new DepricatedRetimed.RoundSettings { LevelIndex = 1, KillCap = 3 };
			written.RoundScores[2, 1] = 5;
			writer.Finalize(written, 7.4f);
			Assert.Equal(writer.Path, Game.Current.References.Replay.Replays[0].Path);

			DepricatedRetimed.RoundSettings read = new DepricatedRetimed.RoundSettings();
			Assert.True(ReplayReader.OpenReplayStream(writer.Path, ref read));
			ReplayReader reader = read.ReplayReader;
			Assert.Equal(new Version(Application.version), reader.Header.Version);
			Assert.Equal((75, 1, 7.4f), (reader.Header.FrameCount, reader.Header.LevelIndex, reader.Header.Duration));
			Assert.Equal((1, 3, 5), (read.LevelIndex, read.KillCap, read.RoundScores[2, 1]));
			// Chunk timings of 0, 3 and 6 seconds mean a new chunk starts every 30 frames across
			// the 75 frames.
			Assert.Equal(new[] { 0f, 3f, 6f }, reader.ChunkTimings);

			// Seeking by index and reading back must give exactly the bytes MakeFrame produces for
			// that index.
			Assert.True(reader.TrySetReplayIndex(70));
			Buffer frame = new Buffer(Replay.FRAME_BUFFER_SIZE);
			reader.ReadFrame(frame);
			Assert.True(frame.Equal(MakeFrame(70)));
			// Seeking to 3.25 s lands on frame 32 at 3.2 s, and 7.05 s lands on frame 70. Calling
			// IncrementTowardsTime until it returns false, with a target of 3.35 s, ends on frame
			// 34.
			Assert.True(reader.TrySetReplayTime(3.25f));
			Assert.Equal(32, reader.FrameIndex);
			Assert.Equal(3.2f, reader.CurrentTime(), 3);
			while (reader.IncrementTowardsTime(3.35f)) { }
			Assert.Equal(34, reader.FrameIndex);
			// A position of 0.5 lands on frame 30, the start of the second chunk, rather than
			// frame 37, which is halfway through 75 frames.
			Assert.True(reader.TrySetReplayPosition(0.5f));
			Assert.Equal(30, reader.FrameIndex);
			Assert.True(reader.TrySetReplayTime(7.05f));
			Assert.Equal(70, reader.FrameIndex);
			reader.Close();
			File.Delete(writer.Path);
		}

		[Fact]
		public void UnreadableOrMissingFilesAreRefused()
		{
			// Three bytes cannot be read as a replay. After the file is deleted the same path is
			// missing, and a failed open leaves ReplayReader null.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rp");
			File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
			DepricatedRetimed.RoundSettings settings = new DepricatedRetimed.RoundSettings();
			Assert.False(ReplayReader.OpenReplayStream(path, ref settings));
			Assert.False(ReplayHeader.TryRead(path, out _));
			File.Delete(path);
			Assert.False(ReplayReader.OpenReplayStream(path, ref settings));
			Assert.Null(settings.ReplayReader);
		}

		[Fact]
		public void FramesWithDifferentEntitiesAreNotEqual()
		{
			Replay replay = new Replay();
			ReplayFrame a = new ReplayFrame(Replay.FRAME_BUFFER_SIZE), b = new ReplayFrame(Replay.FRAME_BUFFER_SIZE);
			// Both frames have the same singleton and payload and differ only in the entity key,
			// so equality must compare keys. Both forms of Clone must give frames equal to the
			// source.
			Buffer one = MakeFrame(1, (1, new byte[] { 1 })), other = MakeFrame(1, (2, new byte[] { 1 }));
			replay.ExtractFrameData(one, 0, one.Length, ref a);
			replay.ExtractFrameData(other, 0, other.Length, ref b);
			Assert.False(a.Equal(b));
			Assert.True(a.Equal(a.Clone()));
			a.Clone(ref b);
			Assert.True(a.Equal(b));
		}
	}
}
