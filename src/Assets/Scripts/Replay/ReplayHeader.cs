/*
 * Reads and writes a fixed 36-byte replay file header. It stores the version as four int32 parts
 * (-1 for a missing part), then the level index, creation ticks as int64, the frame count and the
 * duration. TryRead loads the first HEADER_SIZE bytes of a file into a static buffer shared across
 * calls and parses them with Read. It logs any exception and returns false instead of throwing.
 */
using System.IO;
using System;
using Quantum;
using UnityEngine;

public class ReplayHeader
{	
	public Version Version;
	public int LevelIndex;
	public long CreationTime;
	
	public int FrameCount;
	public float Duration;
	
	/// <summary>
	/// 16 bytes of version parts + 4 level index + 8 ticks + 4 frame count + 4 duration = 36.
	/// </summary>
	public const int HEADER_SIZE = 4 * 4 + 4 + 8 + 4 + 4;
	
	static Buffer _headerBuffer = new Buffer(HEADER_SIZE);
	
	public static bool TryRead(string path, out ReplayHeader metaData)
	{
		// Assigned before the try, so the out value is a non-null empty header even when reading
		// fails.
		metaData = new ReplayHeader();
		
		bool success = false;
		FileHandle fileStream = null;
		
		try
		{
			fileStream = FileHandle.OpenReadFile(path);
			
			_headerBuffer.Clear();
			_headerBuffer.WriteBytes(fileStream, HEADER_SIZE);
			_headerBuffer.Index = 0;
			
			metaData = Read(_headerBuffer);
			
			success = true;
		}
		catch(Exception e)
		{
			Debug.LogError("ERROR: Failed to read ReplayHeader");
			Debug.LogException(e);
		}
		finally
		{
			if (fileStream != null)
				fileStream.Close();
		}
		
		return success;
	}
	
	/// <summary>
	/// Expects the buffer to start at index 0, since the size check below compares the absolute
	/// index. The version constructor is chosen by how many trailing parts are set. For example, 1,
	/// 2, -1, -1 gives new Version(1, 2), while all -1 (written for a null version) leaves Version
	/// null.
	/// </summary>
	public static ReplayHeader Read(Buffer buffer)
	{
		int major = buffer.ReadInt32();
		int minor = buffer.ReadInt32();
		int build = buffer.ReadInt32();
		int revision = buffer.ReadInt32();
		
		Version version = null;
		
		if (revision > -1)
			version = new Version(major, minor, build, revision);
		else if (build > -1)
			version = new Version(major, minor, build);
		else if (minor > -1)
			version = new Version(major, minor);
		
		ReplayHeader replayHeader = new ReplayHeader
		{
			Version = version,
			LevelIndex = buffer.ReadInt32(),
			CreationTime = buffer.ReadInt64(),
			
			FrameCount = buffer.ReadInt32(),
			Duration = buffer.ReadSingle()
		};
		
		if (buffer.Index != HEADER_SIZE)
			throw new Exception("Stream.Position:" + buffer.Index + " HEADER_SIZE:" + HEADER_SIZE);
		
		return replayHeader;
	}
	/// <summary>
	/// Field order must match Read exactly. A null version is written as four -1 values, which Read
	/// turns back into null.
	/// </summary>
	public static void Write(Buffer buffer, ReplayHeader meta)
	{
		int major = -1;
		int minor = -1;
		int build = -1;
		int revision = -1;
		
		if (meta.Version != null)
		{
			major    = meta.Version.Major;
			minor    = meta.Version.Minor;
			build    = meta.Version.Build;
			revision = meta.Version.Revision;
		}
		
		buffer.WriteInt32(major);
		buffer.WriteInt32(minor);
		buffer.WriteInt32(build);
		buffer.WriteInt32(revision);
		
		buffer.WriteInt32(meta.LevelIndex);
		buffer.WriteInt64(meta.CreationTime);
		buffer.WriteInt32(meta.FrameCount);
		buffer.WriteSingle(meta.Duration);
	}
}
