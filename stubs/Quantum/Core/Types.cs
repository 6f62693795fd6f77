// Stand-in for Photon Quantum 1.x core value types: Transform2D, FPBounds2D, Shape2DConfig, FPAnimationCurve, RecordingFlags, Layers.
using System;
using Photon.Deterministic;

namespace Quantum
{
	[Serializable]
	public struct Transform2D
	{
		public FPVector2 Position;
		public FP Rotation;
	}

	[Serializable]
	public struct FPBounds2D
	{
		public FPVector2 Center;
		public FPVector2 Extents;
	}

	[Serializable]
	public class Shape2DConfig
	{
		public FPVector2 BoxExtents;
	}

	[Serializable]
	public struct FPAnimationCurve
	{
		public FP[] Samples;
		public FP StartTime;
		public FP EndTime;

		public FP Evaluate(FP time)
		{
			if (Samples == null || Samples.Length == 0) return FP._0;
			if (Samples.Length == 1 || EndTime <= StartTime) return Samples[0];
			FP p = FPMath.Clamp01((time - StartTime) / (EndTime - StartTime)) * (Samples.Length - 1);
			int i = FPMath.FloorToInt(p);
			return i >= Samples.Length - 1 ? Samples[Samples.Length - 1] : FPMath.LerpUnclamped(Samples[i], Samples[i + 1], p - i);
		}
	}

	[Flags]
	public enum RecordingFlags
	{
		None = 0,
		Input = 1 << 0,
		Checksums = 1 << 1,
		All = Input | Checksums
	}

	public static class Layers
	{
		/// <summary>
		/// Layer names and the collision matrix are ignored here. In Quantum, Init sets them up.
		/// </summary>
		public static void Init(string[] layers, int[] layerMatrix) { }
	}
}
