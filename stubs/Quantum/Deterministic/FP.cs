// Stand-in for Photon Quantum 1.x Photon.Deterministic.FP: 64-bit 16.16 fixed point (RawValue, one = 65536).
using System;
using System.Globalization;

namespace Photon.Deterministic
{
	[Serializable, Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
	public struct FP : IEquatable<FP>, IComparable<FP>
	{
		public const int Precision = 16;
		public const long RAW_ONE = 1L << Precision;

		public long RawValue;

		public static class Raw
		{
			public const long _0 = 0, _1 = 65536, _2 = 131072, _3 = 196608;
			public const long _0_10 = 6554, _0_50 = 32768, _0_75 = 49152, _1_50 = 98304;
		}

		public static readonly FP _0 = FromRaw(Raw._0), _1 = FromRaw(Raw._1), _2 = FromRaw(Raw._2), _3 = FromRaw(Raw._3);
		public static readonly FP _0_10 = FromRaw(Raw._0_10), _0_50 = FromRaw(Raw._0_50), _0_75 = FromRaw(Raw._0_75), _1_50 = FromRaw(Raw._1_50);

		public static FP FromRaw(long raw) { FP f; f.RawValue = raw; return f; }
		public static FP FromFloat_UNSAFE(float value) => FromRaw((long)Math.Round((double)value * RAW_ONE, MidpointRounding.AwayFromZero));

		public float AsFloat => RawValue / (float)RAW_ONE;
		public double AsDouble => RawValue / (double)RAW_ONE;
		public int AsInt => (int)(RawValue >> Precision);

		public static implicit operator FP(int value) => FromRaw((long)value << Precision);

		public static FP operator +(FP a, FP b) => FromRaw(a.RawValue + b.RawValue);
		public static FP operator -(FP a, FP b) => FromRaw(a.RawValue - b.RawValue);
		public static FP operator -(FP a) => FromRaw(-a.RawValue);
		public static FP operator *(FP a, FP b) => FromRaw((a.RawValue * b.RawValue) >> Precision);
		public static FP operator *(FP a, int b) => FromRaw(a.RawValue * b);
		public static FP operator *(int a, FP b) => FromRaw(a * b.RawValue);
		public static FP operator /(FP a, FP b) => FromRaw((a.RawValue << Precision) / b.RawValue);
		public static FP operator /(FP a, int b) => FromRaw(a.RawValue / b);

		public static bool operator ==(FP a, FP b) => a.RawValue == b.RawValue;
		public static bool operator !=(FP a, FP b) => a.RawValue != b.RawValue;
		public static bool operator <(FP a, FP b) => a.RawValue < b.RawValue;
		public static bool operator >(FP a, FP b) => a.RawValue > b.RawValue;
		public static bool operator <=(FP a, FP b) => a.RawValue <= b.RawValue;
		public static bool operator >=(FP a, FP b) => a.RawValue >= b.RawValue;

		public bool Equals(FP other) => RawValue == other.RawValue;
		public override bool Equals(object obj) => obj is FP f && f.RawValue == RawValue;
		public override int GetHashCode() => RawValue.GetHashCode();
		public int CompareTo(FP other) => RawValue.CompareTo(other.RawValue);
		public override string ToString() => AsFloat.ToString(CultureInfo.InvariantCulture);
		public string ToString(string format) => AsFloat.ToString(format, CultureInfo.InvariantCulture);
	}
}
