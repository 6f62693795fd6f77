// Stand-in for UnityEngine.Input: keyboard and mouse state fed by the headless driver (PressKey, SetKeyHeld, SetMousePosition).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_pending = new HashSet<KeyCode>(), s_pressed = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_prev = new HashSet<KeyCode>(), s_now = new HashSet<KeyCode>();
		static Vector3 s_mouse, s_lastMouse, s_mouseDelta;

		public static void PressKey(KeyCode key) => s_pending.Add(key);
		public static void SetKeyHeld(KeyCode key, bool held) { if (held) s_held.Add(key); else s_held.Remove(key); }
		public static void SetMousePosition(Vector3 position) => s_mouse = position;

		internal static void BeginFrame()
		{
			s_prev = s_now;
			s_pressed.Clear();
			s_pressed.UnionWith(s_pending);
			s_pending.Clear();
			s_now = new HashSet<KeyCode>(s_held);
			s_now.UnionWith(s_pressed);
			s_mouseDelta = s_mouse - s_lastMouse;
			s_lastMouse = s_mouse;
		}
		internal static void ResetAll()
		{
			s_held.Clear(); s_pending.Clear(); s_pressed.Clear(); s_prev.Clear(); s_now.Clear();
			s_mouse = s_lastMouse = s_mouseDelta = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) => s_now.Contains(key);
		public static bool GetKeyDown(KeyCode key) => s_pressed.Contains(key) || s_now.Contains(key) && !s_prev.Contains(key);
		public static bool GetKeyUp(KeyCode key) => s_prev.Contains(key) && !s_now.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static Vector3 mousePosition => s_mouse;

		static float Axis(KeyCode neg, KeyCode pos, KeyCode neg2, KeyCode pos2) => (GetKey(pos) || GetKey(pos2) ? 1f : 0f) - (GetKey(neg) || GetKey(neg2) ? 1f : 0f);
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName.ToLowerInvariant())
			{
				case "horizontal": return Axis(KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D);
				case "vertical": return Axis(KeyCode.DownArrow, KeyCode.UpArrow, KeyCode.S, KeyCode.W);
				case "mouse x": return s_mouseDelta.x * 0.1f;
				case "mouse y": return s_mouseDelta.y * 0.1f;
				// Unknown names read as 0 here, and GetButton gives false for them; Unity throws
				// an ArgumentException for an axis or button that is not set up.
				default: return GetButton(axisName) ? 1f : 0f;
			}
		}
		/// <summary>
		/// Returns the raw value unchanged; Unity's GetAxis smooths keyboard axes toward their
		/// target over time using each axis's sensitivity and gravity.
		/// </summary>
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);
		static KeyCode[] Button(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
				case "fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
				case "fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
				case "jump": return new[] { KeyCode.Space };
				case "submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
				case "cancel": return new[] { KeyCode.Escape };
				default: return new KeyCode[0];
			}
		}
		public static bool GetButton(string buttonName) => Array.Exists(Button(buttonName), GetKey);
	}
}
