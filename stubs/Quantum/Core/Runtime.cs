// Stand-in for Photon Quantum 1.x runtime glue: Log, Draw, Native, Profiler, FileLoader, editor settings, map baking constants, FP<->Unity conversions.
using System;
using Photon.Deterministic;
using UnityEngine;

namespace Quantum
{
	public static class Log
	{
		static Action<string> _error = Console.Error.WriteLine;

		/// <summary>
		/// Only the error callback is kept. The info, warn and exception callbacks are dropped,
		/// unlike in Quantum's Log.
		/// </summary>
		public static void Init(Action<string> info, Action<string> warn, Action<string> error, Action<Exception> exception)
		{
			_error = error;
		}

		public static void Error(object message) => _error?.Invoke(message?.ToString());
	}

	public static class Native
	{
		public enum NativeImpl { Unsafe }

		public static NativeImpl Impl;
	}

	public static class Profiler
	{
		public static void Init(Action<string> start, Action end) { }
	}

	public abstract class FileLoader
	{
		public static FileLoader Current { get; private set; }

		public static void Init(FileLoader loader) => Current = loader;
	}
}

namespace Quantum.Core
{
	public static class Draw
	{
		public static void Init(Action<FPVector2, FPVector2> ray, Action<FPVector3, FPVector3> ray3D, Action<FPVector2, FPVector2> line, Action<FPVector3, FPVector3> line3D,
			Action<FPVector2, FP> circle, Action<FPVector3, FP> sphere, Action<FPVector2, FPVector2, FP> rectangle) { }
	}
}

public static class DebugDraw
{
	/// <summary>
	/// Every DebugDraw call in this stub draws nothing.
	/// </summary>
	public static void Ray(FPVector2 position, FPVector2 ray) { }
	public static void Ray3D(FPVector3 position, FPVector3 ray) { }
	public static void Line(FPVector2 start, FPVector2 end) { }
	public static void Line3D(FPVector3 start, FPVector3 end) { }
	public static void Circle(FPVector2 position, FP radius) { }
	public static void Sphere(FPVector3 position, FP radius) { }
	public static void Rectangle(FPVector2 position, FPVector2 size, FP rotation) { }
}

public class UnityFileLoader : Quantum.FileLoader
{
	/// <summary>
	/// basePath is ignored.
	/// </summary>
	public UnityFileLoader(string basePath) { }
}

public class QuantumEditorSettings : ScriptableObject
{
	static QuantumEditorSettings _instance;

	public string DatabasePath = "Assets/Resources/DB";
	public string DatabasePathInResources => "DB";

	public static QuantumEditorSettings Instance => _instance ??= CreateInstance<QuantumEditorSettings>();
}

public class MapData : MonoBehaviour
{
}

public static class MapDataBaker
{
	public const int NavMeshSerializationBufferSize = 1024 * 1024 * 60;
}

public static class FPMathUtils
{
	/// <summary>
	/// This does nothing here, while Quantum loads its fixed-point lookup tables.
	/// </summary>
	public static void LoadLookupTables(bool force = false) { }

	public static FP ToFP(this float value) => FP.FromFloat_UNSAFE(value);
	public static FPVector2 ToFPVector2(this Vector2 v) => new FPVector2(v.x.ToFP(), v.y.ToFP());
	public static FPVector2 ToFPVector2(this Vector3 v) => new FPVector2(v.x.ToFP(), v.y.ToFP());
	public static Vector2 ToUnityVector2(this FPVector2 v) => new Vector2(v.X.AsFloat, v.Y.AsFloat);
	public static Vector3 ToUnityVector3(this FPVector2 v) => new Vector3(v.X.AsFloat, v.Y.AsFloat, 0f);

	public static Quaternion ToUnityQuaternion(this FP radians)
	{
		double half = radians.AsDouble / 2;
		return new Quaternion(0f, 0f, (float)Math.Sin(half), (float)Math.Cos(half));
	}
}
