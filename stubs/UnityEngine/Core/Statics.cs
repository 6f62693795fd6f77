// Stand-in for UnityEngine static services: Time, Application, Debug, Screen, Cursor, Resources (Register/Load registry), LayerMask, Gizmos.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_fixedAccum;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get; internal set; }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			deltaTime = Math.Min(dt, maximumDeltaTime) * timeScale;
			time += deltaTime;
			s_fixedAccum += deltaTime;
		}
		internal static void ResetAll()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = s_fixedAccum = 0f;
			timeScale = 1f; frameCount = 0; fixedDeltaTime = 0.02f;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16, Switch = 32 }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				var p = Environment.GetEnvironmentVariable("RETIMED_DATA");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".retimed");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Always "1.0.0" here, whereas Unity returns the version set in the project's Player
		/// Settings.
		/// </summary>
		public static string version => "1.0.0";
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// Listeners always get an empty stack trace in this stub, unlike Unity, which passes the
		/// stack trace of the logged message.
		/// </summary>
		internal static void Logged(string condition, LogType type) => logMessageReceived?.Invoke(condition, "", type);
		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		/// <summary>
		/// exitCode is ignored and the process keeps running; this only broadcasts
		/// OnApplicationQuit and sets a flag, while Unity ends the player with that exit code.
		/// </summary>
		public static void Quit(int exitCode = 0)
		{
			Engine.BroadcastAll("OnApplicationQuit");
			Engine.QuitRequested = true;
		}
	}

	public static class Debug
	{
		static readonly object s_lock = new object();
		static void Write(LogType t, string msg)
		{
			var pre = t == LogType.Log ? "" : t == LogType.Warning ? "Warning: " : t == LogType.Exception ? "Exception: " : "Error: ";
			lock (s_lock) Console.Out.WriteLine(pre + msg);
			Application.Logged(msg, t);
		}
		public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
		public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
		public static void LogException(Exception e) => Write(LogType.Exception, e.ToString());
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080 here; Unity reports the size of the actual window or display.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}

	public enum CursorLockMode { None, Locked, Confined }
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_registry = new Dictionary<string, Object>();
		public static void Register(string path, Object obj) => s_registry[path] = obj;
		/// <summary>
		/// Only objects handed to Register are searched, not the Resources folders Unity loads
		/// from, and destroyed objects are skipped.
		/// </summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var l = new List<T>();
			var pre = path.Length == 0 ? "" : path.TrimEnd('/') + "/";
			foreach (var kv in s_registry) if ((kv.Key == path || kv.Key.StartsWith(pre)) && kv.Value is T t && t) l.Add(t);
			return l.ToArray();
		}
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
	}

	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];
		static LayerMask() { s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI"; }
		int m_Mask;
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static string LayerToName(int layer) => layer >= 0 && layer < s_names.Length ? s_names[layer] ?? "" : "";
	}
}
