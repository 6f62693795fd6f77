/*
 * Holds one replay frame as a byte buffer plus regions marking its singleton and each entity's
 * bytes by key. Clone copies the buffer and repoints every region at the copy. Equal compares
 * regions and bytes.
 */
using System.Collections.Generic;
using UnityEngine;
using Quantum;

public class ReplayFrame
{
	public Buffer Buffer;
	
	public BufferRegion Singleton;
	
	public Dictionary<int, BufferRegion> Entities = new Dictionary<int, BufferRegion>();
	
	/// <summary>
	/// Leaves Buffer null, which makes Clone(ref) allocate a fresh buffer through Buffer.Clone
	/// instead of copying into an existing one.
	/// </summary>
	ReplayFrame()
	{
	}
	public ReplayFrame(int bufferSize)
	{
		Buffer = new Buffer(bufferSize);
	}
	
	public ReplayFrame Clone()
	{
		ReplayFrame frame = new ReplayFrame();
		Clone(ref frame);
		
		return frame;
	}
	/// <summary>
	/// Reuses the target's buffer when it has one. The target's entity map is cleared and refilled,
	/// so it ends with exactly this frame's keys.
	/// </summary>
	public void Clone(ref ReplayFrame target)
	{
		if (target.Buffer == null)
			target.Buffer = Buffer.Clone();
		else
			Buffer.Clone(ref target.Buffer);
		
		target.Singleton = Singleton;
		// The region is repointed at the target's buffer so it indexes the cloned bytes rather
		// than this frame's.
		target.Singleton.Buffer = target.Buffer;
		
		target.Entities.Clear();
		foreach (var kvp in Entities)
		{
			var region = kvp.Value;
			region.Buffer = target.Buffer;
			
			target.Entities.Add(kvp.Key, region);
		}
	}

	/// <summary>
	/// Uses &amp;= so every check runs, with no early exit. The frames are equal only when the
	/// singletons match, the key sets match with equal regions, each of this frame's regions points
	/// at its own buffer, and the buffers are equal.
	/// </summary>
	public bool Equal(ReplayFrame other)
	{
		bool equals = true;
		
		equals &= Singleton.Equal(other.Singleton);

		equals &= Entities.Count == other.Entities.Count;
		foreach (var kvp in Entities)
		{
			equals &= other.Entities.TryGetValue(kvp.Key, out var region) && region.Equal(kvp.Value);
			equals &= kvp.Value.Buffer == Buffer;
		}

		equals &= Buffer.Equal(other.Buffer);

		return equals;
	}
}
