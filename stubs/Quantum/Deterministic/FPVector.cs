// Stand-in for Photon Quantum 1.x FPVector2/FPVector3: fixed point vectors over FP.
using System;

namespace Photon.Deterministic
{
	[Serializable, Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
	public struct FPVector2 : IEquatable<FPVector2>
	{
		public FP X, Y;

		public FPVector2(FP x, FP y) { X = x; Y = y; }

		public static FPVector2 Zero => default;

		public FP Magnitude => FP.FromRaw((long)FPMath.ISqrt((ulong)(X.RawValue * X.RawValue) + (ulong)(Y.RawValue * Y.RawValue)));
		public FPVector2 Normalized => Normalize(this);

		public static FPVector2 Normalize(FPVector2 v)
		{
			FP m = v.Magnitude;
			return m.RawValue == 0 ? Zero : new FPVector2(v.X / m, v.Y / m);
		}

		public static FPVector2 Scale(FPVector2 a, FPVector2 b) => new FPVector2(a.X * b.X, a.Y * b.Y);

		public static FPVector2[] CalculatePolygonNormals(FPVector2[] vertices)
		{
			var normals = new FPVector2[vertices.Length];
			for (int i = 0; i < vertices.Length; i++)
			{
				FPVector2 edge = vertices[(i + 1) % vertices.Length] - vertices[i];
				normals[i] = new FPVector2(edge.Y, -edge.X).Normalized;
			}
			return normals;
		}

		public static FPVector2 operator +(FPVector2 a, FPVector2 b) => new FPVector2(a.X + b.X, a.Y + b.Y);
		public static FPVector2 operator -(FPVector2 a, FPVector2 b) => new FPVector2(a.X - b.X, a.Y - b.Y);
		public static FPVector2 operator -(FPVector2 a) => new FPVector2(-a.X, -a.Y);
		public static FPVector2 operator *(FPVector2 a, FP s) => new FPVector2(a.X * s, a.Y * s);
		public static FPVector2 operator /(FPVector2 a, FP s) => new FPVector2(a.X / s, a.Y / s);
		public static bool operator ==(FPVector2 a, FPVector2 b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(FPVector2 a, FPVector2 b) => !(a == b);

		public bool Equals(FPVector2 other) => this == other;
		public override bool Equals(object obj) => obj is FPVector2 v && this == v;
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"({X}, {Y})";
	}

	/// <summary>
	/// In this stub FPVector3 has only equality, hashing and text, unlike Quantum's FPVector3,
	/// which also has constructors and arithmetic operators.
	/// </summary>
	[Serializable, Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
	public struct FPVector3 : IEquatable<FPVector3>
	{
		public FP X, Y, Z;

		public static bool operator ==(FPVector3 a, FPVector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		public static bool operator !=(FPVector3 a, FPVector3 b) => !(a == b);

		public bool Equals(FPVector3 other) => this == other;
		public override bool Equals(object obj) => obj is FPVector3 v && this == v;
		public override int GetHashCode() => HashCode.Combine(X, Y, Z);
		public override string ToString() => $"({X}, {Y}, {Z})";
	}
}
