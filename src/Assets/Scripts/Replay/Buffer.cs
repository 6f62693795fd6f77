/*
 * A fixed-capacity byte buffer used to build and parse replay frames. Index is the read/write
 * cursor and Length marks the furthest byte written; writes move both, reads move only Index.
 * Besides fixed-size numbers it writes 7-bit variable-length integers, length-prefixed regions,
 * and a delta encoding of a region against a reference region.
 */
using System;
using UnityEngine;

public class Buffer
{
	public byte[] Data;
	public int Index;
	public int Length;

	public Buffer(int capacity)
	{
		Data = new byte[capacity];
	}

	/// <summary>
	/// Resets the cursor and length only; old bytes stay in Data but count as unwritten.
	/// </summary>
	public void Clear()
	{
		Index = 0;
		Length = 0;
	}

	public Buffer Clone()
	{
		Buffer clone = new Buffer(Data.Length);
		Clone(ref clone);
		return clone;
	}
	/// <summary>
	/// Reuses target's array when it is large enough, otherwise allocates one of this buffer's
	/// capacity; only the first Length bytes are copied.
	/// </summary>
	public void Clone(ref Buffer target)
	{
		if (target.Data.Length < Data.Length)
			target.Data = new byte[Data.Length];
		Array.Copy(Data, target.Data, Length);
		target.Index = Index;
		target.Length = Length;
	}

	/// <summary>
	/// Compares only the written bytes, ignoring capacity and Index.
	/// </summary>
	public bool Equal(Buffer other)
	{
		return Data.AsSpan(0, Length).SequenceEqual(other.Data.AsSpan(0, other.Length));
	}

	/// <summary>
	/// Length grows only when writing past it, so overwriting earlier bytes after moving Index back
	/// keeps Length.
	/// </summary>
	void Advance(int count)
	{
		Index += count;
		if (Index > Length)
			Length = Index;
	}

	/// <summary>
	/// Data never grows; a write past its capacity throws.
	/// </summary>
	public void WriteBytes(byte[] bytes, int offset, int count)
	{
		Array.Copy(bytes, offset, Data, Index, count);
		Advance(count);
	}
	/// <summary>
	/// Loops over short reads until exactly count bytes have arrived at the cursor; a read
	/// returning 0 or less first throws EndOfStreamException.
	/// </summary>
	public void WriteBytes(FileHandle handle, int count)
	{
		int read = 0;
		while (read < count)
		{
			int n = handle.Read(Data, Index + read, count - read);
			if (n <= 0)
				throw new System.IO.EndOfStreamException();
			read += n;
		}
		Advance(count);
	}

	public byte ReadByte()
	{
		return Data[Index++];
	}
	public void WriteByte(byte value)
	{
		Data[Index] = value;
		Advance(1);
	}
	public bool ReadBoolean()
	{
		return ReadByte() != 0;
	}
	public void WriteBoolean(bool value)
	{
		WriteByte(value ? (byte)1 : (byte)0);
	}
	public int ReadInt32()
	{
		int value = BitConverter.ToInt32(Data, Index);
		Index += 4;
		return value;
	}
	public void WriteInt32(int value)
	{
		BitConverter.TryWriteBytes(Data.AsSpan(Index), value);
		Advance(4);
	}
	public long ReadInt64()
	{
		long value = BitConverter.ToInt64(Data, Index);
		Index += 8;
		return value;
	}
	public void WriteInt64(long value)
	{
		BitConverter.TryWriteBytes(Data.AsSpan(Index), value);
		Advance(8);
	}
	public float ReadSingle()
	{
		float value = BitConverter.ToSingle(Data, Index);
		Index += 4;
		return value;
	}
	public void WriteSingle(float value)
	{
		BitConverter.TryWriteBytes(Data.AsSpan(Index), value);
		Advance(4);
	}
	public Vector2 ReadVector2()
	{
		return new Vector2(ReadSingle(), ReadSingle());
	}
	public void WriteVector2(Vector2 value)
	{
		WriteSingle(value.x);
		WriteSingle(value.y);
	}
	/// <summary>
	/// Reads 7 bits per byte, lowest group first, while the high bit is set: bytes 0xAC 0x02 give
	/// 44 + (2 &lt;&lt; 7) = 300.
	/// </summary>
	public int ReadIntVL()
	{
		uint value = 0;
		int shift = 0;
		byte b;
		do
		{
			b = ReadByte();
			value |= (uint)(b & 0x7F) << shift;
			shift += 7;
		} while ((b & 0x80) != 0);
		return (int)value;
	}
	/// <summary>
	/// Negative values are written as their unsigned bits, so they always take five bytes.
	/// </summary>
	public void WriteIntVL(int value)
	{
		uint v = (uint)value;
		while (v >= 0x80)
		{
			WriteByte((byte)(v | 0x80));
			v >>= 7;
		}
		WriteByte((byte)v);
	}

	/// <summary>
	/// Returns a view over the next size bytes without copying them and moves the cursor past them.
	/// </summary>
	public BufferRegion ReadAndConsumeSize()
	{
		int size = ReadInt32();
		BufferRegion region = new BufferRegion { Buffer = this, Offset = Index, Length = size };
		Index += size;
		return region;
	}

	/// <summary>
	/// The prefix is the region's Length, not its Index.
	/// </summary>
	public void WriteRegion(Buffer region)
	{
		WriteInt32(region.Length);
		WriteBytes(region.Data, 0, region.Length);
	}
	public void CopyRegion(Buffer source)
	{
		int size = source.ReadInt32();
		WriteInt32(size);
		WriteBytes(source.Data, source.Index, size);
		source.Index += size;
	}
	/// <summary>
	/// Turns a 4-byte size prefix into the variable-length form; CopySmallRegionToRegion does the
	/// reverse.
	/// </summary>
	public void CopyRegionToSmallRegion(Buffer source)
	{
		int size = source.ReadInt32();
		WriteIntVL(size);
		WriteBytes(source.Data, source.Index, size);
		source.Index += size;
	}
	public void CopySmallRegionToRegion(Buffer source)
	{
		int size = source.ReadIntVL();
		WriteInt32(size);
		WriteBytes(source.Data, source.Index, size);
		source.Index += size;
	}

	/// <summary>
	/// Encodes source's next region against reference as runs of (count of equal bytes, count of
	/// differing bytes, differing bytes), with reference bytes past its length read as 0. Source 1
	/// 2 9 4 against 1 2 3 4 gives size 4, then runs (2, 1, [9]) and (1, 0). The source cursor ends
	/// just after the region.
	/// </summary>
	public void CompresseAndWriteRegion(Buffer source, BufferRegion reference)
	{
		int size = source.ReadInt32();
		int start = source.Index;
		WriteIntVL(size);
		int i = 0;
		while (i < size)
		{
			int same = 0;
			while (i + same < size && source.Data[start + i + same] == reference.ByteAt(i + same))
				same++;
			int changed = 0;
			while (i + same + changed < size && source.Data[start + i + same + changed] != reference.ByteAt(i + same + changed))
				changed++;
			WriteIntVL(same);
			WriteIntVL(changed);
			WriteBytes(source.Data, start + i + same, changed);
			i += same + changed;
		}
		source.Index = start + size;
	}
	/// <summary>
	/// Rebuilds the region with an Int32 size prefix, copying equal runs from reference and changed
	/// runs from source.
	/// </summary>
	public void DecompresseAndWriteRegion(Buffer source, BufferRegion reference)
	{
		int size = source.ReadIntVL();
		WriteInt32(size);
		int i = 0;
		while (i < size)
		{
			int same = source.ReadIntVL();
			for (int j = 0; j < same; j++)
				WriteByte(reference.ByteAt(i + j));
			int changed = source.ReadIntVL();
			WriteBytes(source.Data, source.Index, changed);
			source.Index += changed;
			i += same + changed;
		}
	}
}
