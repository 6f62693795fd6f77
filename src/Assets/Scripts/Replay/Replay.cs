/*
 * Base class for replay streams that holds the working buffers and the frame encoding shared by
 * writers. A frame's bytes are one singleton region, an int32 entity count, and then an int32 key
 * plus a sized region for each entity. CompressFrame re-encodes such a frame against a reference
 * frame, and DecompressFrame reverses it. Entities whose key also exists in the reference are
 * delta-written; all others are copied. ExtractFrameData parses frame bytes into a ReplayFrame
 * whose regions point into its own buffer. The marker read and write helpers exist only in builds
 * that define REPLAY_DEBUGING.
 */
using UnityEngine;
using Quantum;
using System;
using System.IO;
using System.Diagnostics;
using ConditionalAttribute = System.Diagnostics.ConditionalAttribute;

public class Replay
{
	/// <summary>
	/// Marker words are written between sections only under REPLAY_DEBUGING; the Assert methods
	/// consume the same four bytes when reading, so writer and reader stay in step.
	/// </summary>
	public const int ENTITY_START_IDENTIFIER = 0x49544E45;
	public const int FRAME_START_IDENTIFIER  = 0x4D415246;
	public const int GENERIC_IDENTIFIER      = 0x454E4547; //used for all kinds of stuff

	public const int KEY_FRAME_INTERVAL          = 30;
	public const int KEY_FRAME_INDEXTABLE_LENGTH = 10 * 30; //must be >= KEY_FRAME_INTERVAL, KEY_FRAME_INTERVAL should factor in

	public const int FRAME_BUFFER_SIZE   = 32 * 1024;
	public const int COMPRESSED_BUFFER_SIZE = 1024 * 1024;
	
	public Buffer CompressedBuffer = new Buffer(COMPRESSED_BUFFER_SIZE);
	/// <summary>
	/// Sized so a whole interval of maximum-size frames fits: 30 * 32 KiB = 960 KiB.
	/// </summary>
	public Buffer FrameChunk = new Buffer(KEY_FRAME_INTERVAL * FRAME_BUFFER_SIZE);
	
	public ReplayFrame MasterFrame = new ReplayFrame(FRAME_BUFFER_SIZE);
	public ReplayFrame LastKeyFrame = new ReplayFrame(FRAME_BUFFER_SIZE);
	
	public FileHandle Handle;
	public string Path;
	
	/// <summary>
	/// Number of frames added so far; ReplayWriter uses it modulo KEY_FRAME_INTERVAL to cut chunks.
	/// </summary>
	public int FrameIndex;
	
	/// <summary>
	/// Always reads data from index 0. The singleton is copied as is, and the entity count stays a
	/// full int32. Each key is shrunk to a variable-length int, and each entity is either encoded
	/// against the reference region with the same key or copied as a small region. DecompressFrame
	/// must read in exactly this order.
	/// </summary>
	public static void CompressFrame(Buffer target, Buffer data, ReplayFrame reference)
	{
		data.Index = 0;
		target.CopyRegion(data);  //Copy singleton

		int entityCount = data.ReadInt32();
		target.WriteInt32(entityCount);
		
		for (int i = 0; i < entityCount; i++)
		{
			int key = data.ReadInt32();
			target.WriteIntVL(key);

			if (reference.Entities.ContainsKey(key))
				target.CompresseAndWriteRegion(data, reference.Entities[key]);
			else
				target.CopyRegionToSmallRegion(data);
		}
	}
	/// <summary>
	/// Mirror of CompressFrame. It reads from the given offset, widens each variable-length key
	/// back to int32, and uses the same reference frame to choose delta or copy. data.Index is
	/// saved and restored, so the caller's read position is unaffected.
	/// </summary>
	public static void DecompressFrame(Buffer target, Buffer data, int offset, int size, ReplayFrame reference)
	{
		int streamIndex = data.Index;
		
		data.Index = offset;
		target.CopyRegion(data);
		
		int entityCount = data.ReadInt32();
		target.WriteInt32(entityCount);
		
		for (int i = 0; i < entityCount; i++)
		{
			int key = data.ReadIntVL();
			target.WriteInt32(key);

			if (reference.Entities.ContainsKey(key))
				target.DecompresseAndWriteRegion(data, reference.Entities[key]);
			else
				target.CopySmallRegionToRegion(data);
		}

		data.Index = streamIndex;
	}
	/// <summary>
	/// Copies the bytes into the frame's own buffer before parsing, so the resulting regions index
	/// frame.Buffer and not the source buffer.
	/// </summary>
	public void ExtractFrameData(Buffer buffer, int offset, int length, ref ReplayFrame frame)
	{
		frame.Buffer.Clear();
		frame.Buffer.WriteBytes(buffer.Data, offset, length);
		
		ExtractFrameData(ref frame);
	}
	/// <summary>
	/// Rewinds and re-parses from the start, replacing any earlier entity map. A key that appears
	/// twice makes Dictionary.Add throw.
	/// </summary>
	public void ExtractFrameData(ref ReplayFrame frame)
	{
		frame.Buffer.Index = 0;
		
		frame.Entities.Clear();
		frame.Singleton = frame.Buffer.ReadAndConsumeSize();
		
		int entityCount = frame.Buffer.ReadInt32();
		for (int i = 0; i < entityCount; i++)
		{
			int key = frame.Buffer.ReadInt32();
			BufferRegion region = frame.Buffer.ReadAndConsumeSize();
			
			frame.Entities.Add(key, region);
		}
	}
	
	/// <summary>
	/// With ConditionalAttribute, calls to these methods, including evaluation of their arguments,
	/// are removed entirely unless REPLAY_DEBUGING is defined.
	/// </summary>
	[Conditional("REPLAY_DEBUGING")]
	public static void AssertFrameStart(Buffer buffer)
	{
		int value = buffer.ReadInt32();
	}
	[Conditional("REPLAY_DEBUGING")]
	public static void AssertEntityStart(Buffer buffer, int entityIndex)
	{	
		int value = buffer.ReadInt32();
	}
	[Conditional("REPLAY_DEBUGING")]
	public static void AssertGeneric(Buffer buffer)
	{	
		int value = buffer.ReadInt32();
	}

	[Conditional("REPLAY_DEBUGING")]
	public static void WriteFrameStart(Buffer buffer)
	{
		buffer.WriteInt32(FRAME_START_IDENTIFIER);
	}
	[Conditional("REPLAY_DEBUGING")]
	public static void WriteEntityStart(Buffer buffer)
	{
		buffer.WriteInt32(ENTITY_START_IDENTIFIER);
	}
	[Conditional("REPLAY_DEBUGING")]
	public static void WriteGenericAssert(Buffer buffer)
	{
		buffer.WriteInt32(GENERIC_IDENTIFIER);
	}
}
