using System;
using System.IO;
using Xunit;

namespace Retimed.Tests
{
	public class ReplayFileTests
	{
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
		public void HeaderWrittenToFileIsReadBack()
		{
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".rp");
			ReplayHeader header = new ReplayHeader { Version = new Version(1, 2, 3), LevelIndex = 4, CreationTime = 637000000000000000, FrameCount = 91, Duration = 12.5f };
			Buffer buffer = new Buffer(ReplayHeader.HEADER_SIZE);
			ReplayHeader.Write(buffer, header);
			FileHandle handle = FileHandle.CreateWriteFile(path);
			Assert.True(handle.TryWriteBytes(buffer.Data, buffer.Length));
			handle.Close();

			Assert.True(ReplayHeader.TryRead(path, out ReplayHeader read));
			Assert.Equal(header.Version, read.Version);
			Assert.Equal(4, read.LevelIndex);
			Assert.Equal(header.CreationTime, read.CreationTime);
			Assert.Equal(91, read.FrameCount);
			Assert.Equal(12.5f, read.Duration);
			File.Delete(path);
		}

		[Fact]
		public void FrameCompressedAgainstKeyFrameDecompressesToTheSameBytes()
		{
			Buffer key = MakeFrame(7, (1, new byte[] { 1, 2, 3, 4, 5, 6 }), (2, new byte[] { 9, 9 }));
			Buffer next = MakeFrame(8, (1, new byte[] { 1, 2, 0, 4, 5, 6, 7 }), (3, new byte[] { 5 }), (2, new byte[] { 9, 8 }));
			Replay replay = new Replay();
			ReplayFrame reference = new ReplayFrame(Replay.FRAME_BUFFER_SIZE);
			replay.ExtractFrameData(key, 0, key.Length, ref reference);

			Buffer compressed = new Buffer(Replay.FRAME_BUFFER_SIZE);
			Replay.CompressFrame(compressed, next, reference);
			Buffer restored = new Buffer(Replay.FRAME_BUFFER_SIZE);
			Replay.DecompressFrame(restored, compressed, 0, compressed.Length, reference);

			Assert.True(restored.Equal(next));
			Assert.True(compressed.Length < next.Length);
		}
	}
}
