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

	public enum Shape2DType { None, Circle, Polygon, Box }

	[Serializable]
	public class Shape2DConfig
	{
		public Shape2DType ShapeType;
		public FP CircleRadius;
		public FPVector2 BoxExtents;
		public FPVector2 PositionOffset;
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
		static string[] _names = new string[0];
		static int[] _matrix = new int[0];

		public static void Init(string[] layers, int[] layerMatrix)
		{
			_names = layers ?? new string[0];
			_matrix = layerMatrix ?? new int[0];
		}

		public static int NameToLayer(string name) => Array.IndexOf(_names, name);
		public static int GetLayerMatrix(int layer) => layer >= 0 && layer < _matrix.Length ? _matrix[layer] : 0;

		public static int GetLayerMask(params string[] names)
		{
			int mask = 0;
			foreach (string n in names)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}
	}
}
