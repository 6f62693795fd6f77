// Stand-in for Photon Quantum 1.x Photon.Deterministic.FPMath: deterministic integer maths on FP (no floating point).
namespace Photon.Deterministic
{
	public static class FPMath
	{
		const long One30 = 1L << 30, Pi30 = 3373259426, TwoPi30 = 6746518852, HalfPi30 = 1686629713;
		static readonly long[] SinK = { 110, 72, 42, 20, 6 };

		public static FP Abs(FP v) => FP.FromRaw(v.RawValue < 0 ? -v.RawValue : v.RawValue);
		public static FP Min(FP a, FP b) => a.RawValue < b.RawValue ? a : b;
		public static FP Max(FP a, FP b) => a.RawValue > b.RawValue ? a : b;
		public static FP Clamp(FP v, FP min, FP max) => v.RawValue < min.RawValue ? min : v.RawValue > max.RawValue ? max : v;
		public static FP Clamp01(FP v) => Clamp(v, FP._0, FP._1);
		public static FP LerpUnclamped(FP a, FP b, FP t) => a + (b - a) * t;
		public static FP Floor(FP v) => FP.FromRaw(v.RawValue & ~(FP.RAW_ONE - 1));
		public static FP Round(FP v) => Floor(FP.FromRaw(v.RawValue + FP.RAW_ONE / 2));
		public static int FloorToInt(FP v) => Floor(v).AsInt;
		public static int RoundToInt(FP v) => Round(v).AsInt;

		public static FP Sqrt(FP v) => v.RawValue <= 0 ? FP._0 : FP.FromRaw((long)ISqrt((ulong)v.RawValue << FP.Precision));

		public static ulong ISqrt(ulong n)
		{
			ulong r = 0, b = 1UL << 62;
			while (b > n) b >>= 2;
			while (b != 0)
			{
				if (n >= r + b) { n -= r + b; r = (r >> 1) + b; }
				else r >>= 1;
				b >>= 2;
			}
			return r;
		}

		static FP From30(long v) => FP.FromRaw((v + (1L << 13)) >> 14);

		static long Sin30(long x)
		{
			x %= TwoPi30;
			if (x < 0) x += TwoPi30;
			if (x > Pi30) x -= TwoPi30;
			if (x > HalfPi30) x = Pi30 - x;
			else if (x < -HalfPi30) x = -Pi30 - x;
			long x2 = (x * x) >> 30, t = One30;
			foreach (long k in SinK) t = One30 - ((x2 * t) >> 30) / k;
			return (x * t) >> 30;
		}

		public static FP Sin(FP rad) => From30(Sin30(rad.RawValue << 14));
		public static FP Cos(FP rad) => From30(Sin30((rad.RawValue << 14) + HalfPi30));
	}
}
