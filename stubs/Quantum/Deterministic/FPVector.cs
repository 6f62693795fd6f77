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
		public static FPVector2 One => new FPVector2(1, 1);
		public static FPVector2 Up => new FPVector2(0, 1);
		public static FPVector2 Down => new FPVector2(0, -1);
		public static FPVector2 Left => new FPVector2(-1, 0);
		public static FPVector2 Right => new FPVector2(1, 0);

		public FP SqrMagnitude => X * X + Y * Y;
		public FP Magnitude => FP.FromRaw((long)FPMath.ISqrt((ulong)(X.RawValue * X.RawValue) + (ulong)(Y.RawValue * Y.RawValue)));
		public FPVector2 Normalized => Normalize(this);

		public static FPVector2 Normalize(FPVector2 v)
		{
			FP m = v.Magnitude;
			return m.RawValue == 0 ? Zero : new FPVector2(v.X / m, v.Y / m);
		}

		public static FP Dot(FPVector2 a, FPVector2 b) => a.X * b.X + a.Y * b.Y;
		public static FP Cross(FPVector2 a, FPVector2 b) => a.X * b.Y - a.Y * b.X;
		public static FP Distance(FPVector2 a, FPVector2 b) => (a - b).Magnitude;
		public static FP DistanceSquared(FPVector2 a, FPVector2 b) => (a - b).SqrMagnitude;
		public static FPVector2 Scale(FPVector2 a, FPVector2 b) => new FPVector2(a.X * b.X, a.Y * b.Y);
		public static FPVector2 Lerp(FPVector2 a, FPVector2 b, FP t) => a + (b - a) * FPMath.Clamp01(t);
		public static FPVector2 Reflect(FPVector2 v, FPVector2 normal) => v - normal * (Dot(v, normal) * 2);
		public static FPVector2 ClampMagnitude(FPVector2 v, FP max) => v.SqrMagnitude > max * max ? v.Normalized * max : v;
		public static FP Radians(FPVector2 v) => FPMath.Atan2(v.Y, v.X);

		public static FPVector2 Rotate(FPVector2 v, FP radians)
		{
			FP s = FPMath.Sin(radians), c = FPMath.Cos(radians);
			return new FPVector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
		}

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
		public static FPVector2 operator *(FP s, FPVector2 a) => new FPVector2(a.X * s, a.Y * s);
		public static FPVector2 operator /(FPVector2 a, FP s) => new FPVector2(a.X / s, a.Y / s);
		public static bool operator ==(FPVector2 a, FPVector2 b) => a.X == b.X && a.Y == b.Y;
		public static bool operator !=(FPVector2 a, FPVector2 b) => !(a == b);

		public bool Equals(FPVector2 other) => this == other;
		public override bool Equals(object obj) => obj is FPVector2 v && this == v;
		public override int GetHashCode() => HashCode.Combine(X, Y);
		public override string ToString() => $"({X}, {Y})";
	}

	[Serializable, Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
	public struct FPVector3 : IEquatable<FPVector3>
	{
		public FP X, Y, Z;

		public FPVector3(FP x, FP y, FP z) { X = x; Y = y; Z = z; }

		public static FPVector3 Zero => default;
		public FP SqrMagnitude => X * X + Y * Y + Z * Z;
		public FP Magnitude => FPMath.Sqrt(SqrMagnitude);

		public static FPVector3 operator +(FPVector3 a, FPVector3 b) => new FPVector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		public static FPVector3 operator -(FPVector3 a, FPVector3 b) => new FPVector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		public static FPVector3 operator -(FPVector3 a) => new FPVector3(-a.X, -a.Y, -a.Z);
		public static FPVector3 operator *(FPVector3 a, FP s) => new FPVector3(a.X * s, a.Y * s, a.Z * s);
		public static bool operator ==(FPVector3 a, FPVector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
		public static bool operator !=(FPVector3 a, FPVector3 b) => !(a == b);

		public bool Equals(FPVector3 other) => this == other;
		public override bool Equals(object obj) => obj is FPVector3 v && this == v;
		public override int GetHashCode() => HashCode.Combine(X, Y, Z);
		public override string ToString() => $"({X}, {Y}, {Z})";
	}
}
