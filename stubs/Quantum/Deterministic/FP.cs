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
			public const long _0 = 0, _1 = 65536, _2 = 131072, _3 = 196608, _4 = 262144, _5 = 327680, _6 = 393216, _7 = 458752, _8 = 524288, _9 = 589824, _10 = 655360, _20 = 1310720, _30 = 1966080, _45 = 2949120, _50 = 3276800, _60 = 3932160, _90 = 5898240, _99 = 6488064, _100 = 6553600, _180 = 11796480, _200 = 13107200, _360 = 23592960, _1000 = 65536000, _10000 = 655360000;
			public const long _0_01 = 655, _0_02 = 1311, _0_03 = 1966, _0_04 = 2621, _0_05 = 3277, _0_10 = 6554, _0_20 = 13107, _0_25 = 16384, _0_30 = 19661, _0_33 = 21845, _0_40 = 26214, _0_50 = 32768, _0_60 = 39322, _0_66 = 43691, _0_70 = 45875, _0_75 = 49152, _0_80 = 52429, _0_90 = 58982, _0_95 = 62259, _0_99 = 64881, _1_01 = 66191, _1_10 = 72090, _1_25 = 81920, _1_50 = 98304, _1_75 = 114688, _2_50 = 163840;
			public const long Minus_1 = -65536, Minus_2 = -131072, Pi = 205887, PiInv = 20861, PiOver2 = 102944, PiOver4 = 51472, PiTimes2 = 411775, Rad2Deg = 3754936, Deg2Rad = 1144, EN1 = 6554, EN2 = 655, EN3 = 66, EN4 = 7, EN5 = 1;
			public const long MaxValue = long.MaxValue, MinValue = long.MinValue, UseableMax = int.MaxValue, UseableMin = -int.MaxValue, Epsilon = 1;
		}

		public static readonly FP _0 = FromRaw(Raw._0), _1 = FromRaw(Raw._1), _2 = FromRaw(Raw._2), _3 = FromRaw(Raw._3), _4 = FromRaw(Raw._4), _5 = FromRaw(Raw._5), _6 = FromRaw(Raw._6), _7 = FromRaw(Raw._7), _8 = FromRaw(Raw._8), _9 = FromRaw(Raw._9), _10 = FromRaw(Raw._10), _20 = FromRaw(Raw._20), _30 = FromRaw(Raw._30), _45 = FromRaw(Raw._45), _50 = FromRaw(Raw._50), _60 = FromRaw(Raw._60), _90 = FromRaw(Raw._90), _99 = FromRaw(Raw._99), _100 = FromRaw(Raw._100), _180 = FromRaw(Raw._180), _200 = FromRaw(Raw._200), _360 = FromRaw(Raw._360), _1000 = FromRaw(Raw._1000), _10000 = FromRaw(Raw._10000);
		public static readonly FP _0_01 = FromRaw(Raw._0_01), _0_02 = FromRaw(Raw._0_02), _0_03 = FromRaw(Raw._0_03), _0_04 = FromRaw(Raw._0_04), _0_05 = FromRaw(Raw._0_05), _0_10 = FromRaw(Raw._0_10), _0_20 = FromRaw(Raw._0_20), _0_25 = FromRaw(Raw._0_25), _0_30 = FromRaw(Raw._0_30), _0_33 = FromRaw(Raw._0_33), _0_40 = FromRaw(Raw._0_40), _0_50 = FromRaw(Raw._0_50), _0_60 = FromRaw(Raw._0_60), _0_66 = FromRaw(Raw._0_66), _0_70 = FromRaw(Raw._0_70), _0_75 = FromRaw(Raw._0_75), _0_80 = FromRaw(Raw._0_80), _0_90 = FromRaw(Raw._0_90), _0_95 = FromRaw(Raw._0_95), _0_99 = FromRaw(Raw._0_99), _1_01 = FromRaw(Raw._1_01), _1_10 = FromRaw(Raw._1_10), _1_25 = FromRaw(Raw._1_25), _1_50 = FromRaw(Raw._1_50), _1_75 = FromRaw(Raw._1_75), _2_50 = FromRaw(Raw._2_50);
		public static readonly FP Minus_1 = FromRaw(Raw.Minus_1), Minus_2 = FromRaw(Raw.Minus_2), Pi = FromRaw(Raw.Pi), PiInv = FromRaw(Raw.PiInv), PiOver2 = FromRaw(Raw.PiOver2), PiOver4 = FromRaw(Raw.PiOver4), PiTimes2 = FromRaw(Raw.PiTimes2), Rad2Deg = FromRaw(Raw.Rad2Deg), Deg2Rad = FromRaw(Raw.Deg2Rad), EN1 = FromRaw(Raw.EN1), EN2 = FromRaw(Raw.EN2), EN3 = FromRaw(Raw.EN3), EN4 = FromRaw(Raw.EN4), EN5 = FromRaw(Raw.EN5);
		public static readonly FP MaxValue = FromRaw(Raw.MaxValue), MinValue = FromRaw(Raw.MinValue), UseableMax = FromRaw(Raw.UseableMax), UseableMin = FromRaw(Raw.UseableMin), Epsilon = FromRaw(Raw.Epsilon);

		public static FP FromRaw(long raw) { FP f; f.RawValue = raw; return f; }
		public static FP FromFloat_UNSAFE(float value) => FromRaw((long)Math.Round((double)value * RAW_ONE, MidpointRounding.AwayFromZero));
		public static FP FromDouble_UNSAFE(double value) => FromRaw((long)Math.Round(value * RAW_ONE, MidpointRounding.AwayFromZero));
		public static FP FromString(string value) => FromRaw((long)Math.Round(decimal.Parse(value, CultureInfo.InvariantCulture) * RAW_ONE, MidpointRounding.AwayFromZero));

		public float AsFloat => RawValue / (float)RAW_ONE;
		public double AsDouble => RawValue / (double)RAW_ONE;
		public int AsInt => (int)(RawValue >> Precision);
		public long AsLong => RawValue >> Precision;

		public static implicit operator FP(int value) => FromRaw((long)value << Precision);
		public static implicit operator FP(long value) => FromRaw(value << Precision);
		public static explicit operator FP(float value) => FromFloat_UNSAFE(value);
		public static explicit operator FP(double value) => FromDouble_UNSAFE(value);
		public static explicit operator float(FP value) => value.AsFloat;
		public static explicit operator double(FP value) => value.AsDouble;
		public static explicit operator int(FP value) => value.AsInt;
		public static explicit operator long(FP value) => value.AsLong;

		public static FP operator +(FP a, FP b) => FromRaw(a.RawValue + b.RawValue);
		public static FP operator -(FP a, FP b) => FromRaw(a.RawValue - b.RawValue);
		public static FP operator -(FP a) => FromRaw(-a.RawValue);
		public static FP operator +(FP a) => a;
		public static FP operator *(FP a, FP b) => FromRaw((a.RawValue * b.RawValue) >> Precision);
		public static FP operator *(FP a, int b) => FromRaw(a.RawValue * b);
		public static FP operator *(int a, FP b) => FromRaw(a * b.RawValue);
		public static FP operator /(FP a, FP b) => FromRaw((a.RawValue << Precision) / b.RawValue);
		public static FP operator /(FP a, int b) => FromRaw(a.RawValue / b);
		public static FP operator %(FP a, FP b) => FromRaw(a.RawValue % b.RawValue);
		public static FP operator ++(FP a) => FromRaw(a.RawValue + RAW_ONE);
		public static FP operator --(FP a) => FromRaw(a.RawValue - RAW_ONE);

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
