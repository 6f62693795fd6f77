/*
 * Writes replays in two ways. SaveReplay exports Quantum's recorded replay as a uniquely named
 * JSON file, and beside it a database file if none exists yet and a checksum file when checksums
 * were recorded. The streaming path runs in a fixed order: CreateNewReplayStream opens a .rp file,
 * then AddFrame is called for each frame, then Finalize. AddFrame stores time-stamped frames in
 * FrameChunk and moves each full chunk, prefixed with its start time, into CompressedBuffer, which
 * is flushed to disk periodically. Finalize flushes what remains, then writes the header and round
 * settings into the space reserved at the file start.
 */
using System;
using System.IO;
using Quantum;
using UnityEngine;

public class ReplayWriter : Replay
{
	public float LastWriteTime;
	public int LastWriteIndex;

	public bool WritingFailed;
	public float CurrenFrameChunkTime;

	public int TotalUmcompressedSize;
	public int TotalManualCompressedSize;
	public int TotalCompressedSize;
	
	public static void SaveReplay(QuantumGame game)
	{
		string path = IOUtil.CreateUniquePath(FileLocations.ReplayDirectory, "Replay", true, ".json");

		using (var replaySerializer = new Quantum.JsonReplaySerializer())
		{
            using (FileStream replayFile = File.Create(path))
            {
                QuantumGame.ExportRecordedReplay(game, replayFile, replaySerializer);
            }

			// Write database and checksums once. They are written to the same dir as the replay
			string databasePath = System.IO.Path.Combine(FileLocations.ReplayDirectory, "db.json");
			if (IOUtil.FileExists(databasePath) == false)
			{
                using (FileStream dbFile = File.Create(databasePath))
				{
                    QuantumGame.ExportDatabase(dbFile, replaySerializer, FileLocations.ReplayDirectory, MapDataBaker.NavMeshSerializationBufferSize);
                }
			}
            if (game.RecordedChecksums != null)
            {
                using (FileStream checksumFile = File.Create(System.IO.Path.Combine(FileLocations.ReplayDirectory, "checksum.json")))
                {
                    QuantumGame.ExportRecordedChecksums(game, checksumFile, replaySerializer);
                }
            }

            Debug.Log("Saved replay to " + path);
		}
	}

	public static ReplayWriter CreateNewReplayStream()
	{
		ReplayWriter replayWriter = null;
		
		try
		{
			string path = IOUtil.CreateUniquePath(FileLocations.ReplayDirectory, "Replay", true, ".rp");
			FileHandle handle = FileHandle.CreateWriteFile(path);
			
			// Skips the header and round-settings area, which Finalize fills in later by seeking
			// back to 0. The marker byte is the first byte after that area.
			handle.Position = ReplayHeader.HEADER_SIZE + DepricatedRetimed.RoundSettings.SAVE_SIZE;
			
			// Marker for watching that indicates more frames are available
			if (!handle.TryWriteByte(1))
				throw new IOException("Couldn't write");
			
			replayWriter = new ReplayWriter
			{
				Handle = handle,
				Path = path,
				WritingFailed = false,
			};
		}
		catch (Exception e)
		{
			Debug.LogError("Replay file creation failed");
			Debug.LogException(e);
			return null;
		}
		
		return replayWriter;
	}
	
	public void AddFrame(Buffer buffer, float time)
	{
		if (WritingFailed)
			return;

		TotalUmcompressedSize += buffer.Length;
		
		// Cuts a chunk before each multiple of 30 except frame 0. For example, when frame 30
		// arrives, frames 0 to 29 are written out under the time of frame 0, and then frame 30
		// starts the next chunk.
		if (FrameIndex % KEY_FRAME_INTERVAL == 0 && FrameIndex > 0)
		{
			CompressedBuffer.WriteSingle(CurrenFrameChunkTime);
			CompressedBuffer.WriteRegion(FrameChunk);
			FrameChunk.Clear();
			WriteToDiskIfNecessary();
		}
		if (FrameIndex % KEY_FRAME_INTERVAL == 0)
			CurrenFrameChunkTime = time;
		
		FrameChunk.WriteSingle(time);
		FrameChunk.WriteRegion(buffer);
		FrameIndex++;
	}
	
	public void WriteToDiskIfNecessary()
	{
		// Writes when more than 10 seconds of real time have passed since the last successful
		// write, or when more than 80% of the 1 MiB buffer (about 838,861 bytes) is used.
		if (Time.realtimeSinceStartup - LastWriteTime > 10f || CompressedBuffer.Index / (float)COMPRESSED_BUFFER_SIZE > 0.8)
			WriteToDisk();
	}
	public void WriteToDisk()
	{
		if (WritingFailed)
			return;

		// On success the buffer is emptied and LastWriteIndex records how many frames are on disk.
		// On failure, writing stops for good and FrameIndex is rolled back, so the FrameCount that
		// Finalize writes covers only frames already written.
		if (Handle.TryWriteBytes(CompressedBuffer.Data, CompressedBuffer.Length))
		{
			CompressedBuffer.Clear();
			LastWriteTime = Time.realtimeSinceStartup;
			LastWriteIndex = FrameIndex;
		}
		else
		{
			Debug.Log("MaxReplaySize reached");
			WritingFailed = true;
			FrameIndex = LastWriteIndex;
		}
	}
	
	/// <summary>
	/// Writes the partial last chunk, then reuses CompressedBuffer as scratch for the header and
	/// settings bytes written at position 0. On success the replay is registered and the file
	/// closed; if that write fails or anything throws, the file is closed and deleted.
	/// </summary>
	public void Finalize(DepricatedRetimed.RoundSettings settings, float duration)
	{
		CompressedBuffer.WriteSingle(CurrenFrameChunkTime);
		CompressedBuffer.WriteRegion(FrameChunk);
		WriteToDisk();
		
		try
		{
			ReplayHeader header = new ReplayHeader
			{
				Version = new Version(Application.version),
				CreationTime = DateTime.UtcNow.Ticks,
				
				FrameCount = FrameIndex,
                Duration = duration,

                LevelIndex = settings.LevelIndex
			};
			
			Handle.Position = 0;
			
			CompressedBuffer.Clear();
			ReplayHeader.Write(CompressedBuffer, header);
			DepricatedRetimed.RoundSettings.Write(CompressedBuffer, settings);
			
			if (Handle.TryWriteBytes(CompressedBuffer.Data, CompressedBuffer.Length))
			{
				Game.Current.References.Replay.AddNewReplay(Path, header);
				Close();
			}
			else
			{
				Destroy();
			}
		}
		catch (Exception e)
		{
			Debug.LogError("ERROR: Replay finalyzation failed");
			Debug.LogException(e);
			Destroy();
		}
	}
	
	/// <summary>
	/// Closes and deletes the replay file, logging a warning instead of throwing if either step
	/// raises an exception.
	/// </summary>
	public void Destroy()
	{
		try
		{
			Close();
			
			if (!IOUtil.TryDelete(Path))
				Debug.LogFormat("Delection failed {0}", Path);
		}
		catch
		{
			Debug.LogWarning("Replay destruction failed");
		}
	}
	
	public void Close()
	{
		Handle.Close();
	}
}
