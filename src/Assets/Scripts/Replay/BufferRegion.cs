/*
 * A view of Length bytes at Offset inside a Buffer; ByteAt returns 0 beyond Length.
 */
using System;

public struct BufferRegion
{
	public Buffer Buffer;
	public int Offset;
	public int Length;

	public byte ByteAt(int index)
	{
		return index < Length ? Buffer.Data[Offset + index] : (byte)0;
	}

	public bool Equal(BufferRegion other)
	{
		return Buffer.Data.AsSpan(Offset, Length).SequenceEqual(other.Buffer.Data.AsSpan(other.Offset, other.Length));
	}
}
