// Stand-in for Photon Quantum 1.x Photon.Deterministic.BitStream: bit-level writer/reader over a byte[] (Position in bits).
using System;
using System.Text;

namespace Photon.Deterministic
{
	public class BitStream
	{
		byte[] _data;
		int _ptr;

		public BitStream() : this(new byte[64]) { }
		public BitStream(byte[] data) { _data = data; }

		public int Position { get => _ptr; set => _ptr = value; }
		public bool Writing { get; set; }
		public bool Reading { get => !Writing; set => Writing = !value; }
		public int BytesRequired => (_ptr + 7) >> 3;
		public byte[] ToArray() => _data.AsSpan(0, BytesRequired).ToArray();

		void WriteBits(ulong v, int n)
		{
			if (_ptr + n > _data.Length * 8) Array.Resize(ref _data, Math.Max(_data.Length * 2, (_ptr + n + 7) >> 3));
			for (int i = 0; i < n;)
			{
				int b = _ptr >> 3, off = _ptr & 7, take = Math.Min(8 - off, n - i);
				int mask = ((1 << take) - 1) << off;
				_data[b] = (byte)((_data[b] & ~mask) | (((int)(v >> i) << off) & mask));
				_ptr += take;
				i += take;
			}
		}

		ulong ReadBits(int n)
		{
			ulong v = 0;
			for (int i = 0; i < n;)
			{
				int b = _ptr >> 3, off = _ptr & 7, take = Math.Min(8 - off, n - i);
				v |= (ulong)((_data[b] >> off) & ((1 << take) - 1)) << i;
				_ptr += take;
				i += take;
			}
			return v;
		}

		public bool WriteBool(bool v) { WriteBits(v ? 1UL : 0UL, 1); return v; }
		public void WriteByte(byte v) => WriteBits(v, 8);
		public void WriteInt(int v) => WriteBits((uint)v, 32);
		public void WriteLong(long v) => WriteBits((ulong)v, 64);
		public void WriteULong(ulong v) => WriteBits(v, 64);
		public void WriteFP(FP v) => WriteLong(v.RawValue);

		public void WriteByteArray(byte[] v)
		{
			WriteInt(v == null ? -1 : v.Length);
			if (v != null) foreach (byte b in v) WriteByte(b);
		}

		public void WriteString(string v) => WriteByteArray(v == null ? null : Encoding.UTF8.GetBytes(v));

		public bool ReadBool() => ReadBits(1) != 0;
		public byte ReadByte() => (byte)ReadBits(8);
		public int ReadInt() => (int)(uint)ReadBits(32);
		public long ReadLong() => (long)ReadBits(64);
		public ulong ReadULong() => ReadBits(64);
		public FP ReadFP() => FP.FromRaw(ReadLong());

		public byte[] ReadByteArray()
		{
			int n = ReadInt();
			if (n < 0) return null;
			var v = new byte[n];
			for (int i = 0; i < n; i++) v[i] = ReadByte();
			return v;
		}

		public string ReadString()
		{
			byte[] b = ReadByteArray();
			return b == null ? null : Encoding.UTF8.GetString(b);
		}

		public void Serialize(ref bool v) { if (Writing) WriteBool(v); else v = ReadBool(); }
		public void Serialize(ref byte v) { if (Writing) WriteByte(v); else v = ReadByte(); }
		public void Serialize(ref int v) { if (Writing) WriteInt(v); else v = ReadInt(); }
		public void Serialize(ref ulong v) { if (Writing) WriteULong(v); else v = ReadULong(); }
		public void Serialize(ref FP v) { if (Writing) WriteFP(v); else v = ReadFP(); }
		public void Serialize(ref string v) { if (Writing) WriteString(v); else v = ReadString(); }

		public void Serialize(ref int[] v)
		{
			int n = v == null ? -1 : v.Length;
			Serialize(ref n);
			if (Reading) v = n < 0 ? null : new int[n];
			for (int i = 0; i < n; i++) Serialize(ref v[i]);
		}
	}
}
