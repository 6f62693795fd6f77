// Stand-in for Rewired's InputMapper (input library): listens to UnityEngine.Input for the next element and maps it to an action.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public sealed class InputMapper
	{
		public enum ConflictResponse { Cancel, Replace, Add }

		public sealed class Options
		{
			public float timeout;
			public bool allowAxes;
			public bool allowButtons = true;
			public bool checkForConflicts;
			/// <summary>
			/// In this stub allowKeyboardKeysWithModifiers, checkForConflictsWithSelf,
			/// allowButtonsOnFullAxisAssignment, allowKeyboardModifierKeyAsPrimary,
			/// holdDurationToMapKeyboardModifierKeyAsPrimary and checkForConflictsWithAllPlayers
			/// are never read, unlike Rewired, where they change what may be mapped and where
			/// conflicts are looked for.
			/// </summary>
			public bool ignoreMouseXAxis;
			public bool ignoreMouseYAxis;
			public Predicate<ControllerPollingInfo> isElementAllowedCallback;
			public bool allowKeyboardKeysWithModifiers;
			public bool checkForConflictsWithSelf;
			public ConflictResponse defaultActionWhenConflictFound = ConflictResponse.Replace;
			public bool allowButtonsOnFullAxisAssignment;
			public bool allowKeyboardModifierKeyAsPrimary;
			public float holdDurationToMapKeyboardModifierKeyAsPrimary;
			public bool checkForConflictsWithAllPlayers;
		}

		public sealed class Context
		{
			public int actionId;
			public ControllerMap controllerMap;
			public AxisRange actionRange;
			public ActionElementMap actionElementMapToReplace;
		}

		public sealed class InputMappedEventData
		{
			public ActionElementMap actionElementMap;
		}

		public sealed class StoppedEventData { }

		private sealed class Updater : MonoBehaviour
		{
			private void Update() => UpdateAll();
		}

		private static readonly List<InputMapper> Listening = new List<InputMapper>();
		private static int _lastFrame = -1;
		private static Updater _updater;
		private static KeyCode[] _keys;

		public Options options = new Options();
		public event Action<InputMappedEventData> InputMappedEvent;
		public event Action<StoppedEventData> StoppedEvent;
		private Context _context;
		private float _startTime;

		public void Start(Context context)
		{
			Stop();
			_context = context;
			_startTime = Time.unscaledTime;
			Listening.Add(this);
			if (_updater == null)
			{
				var go = new GameObject("Rewired Input Manager");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_updater = go.AddComponent<Updater>();
			}
		}

		public void Stop()
		{
			if (_context == null) return;
			_context = null;
			Listening.Remove(this);
			StoppedEvent?.Invoke(new StoppedEventData());
		}

		public void RemoveAllEventListeners()
		{
			InputMappedEvent = null;
			StoppedEvent = null;
		}

		internal static void UpdateAll()
		{
			if (Listening.Count == 0 || Time.frameCount == _lastFrame) return;
			_lastFrame = Time.frameCount;
			foreach (var mapper in Listening.ToArray()) mapper.Poll();
		}

		private void Poll()
		{
			if (_context == null) return;
			if (options.timeout > 0f && Time.unscaledTime - _startTime > options.timeout)
			{
				Stop();
				return;
			}
			var map = _context.controllerMap;
			if (map == null) return;
			foreach (var info in Pressed(map.controllerType))
			{
				if (options.isElementAllowedCallback != null && !options.isElementAllowedCallback(info))
				{
					if (_context == null) return;
					continue;
				}
				Assign(info);
				return;
			}
		}

		/// <summary>
		/// Only keyboard keys and the first three mouse buttons and two mouse axes are polled here;
		/// any other controller type yields nothing, unlike Rewired, which also listens to
		/// joysticks.
		/// </summary>
		private IEnumerable<ControllerPollingInfo> Pressed(ControllerType type)
		{
			if (type == ControllerType.Keyboard && options.allowButtons)
			{
				_keys ??= Array.FindAll((KeyCode[])Enum.GetValues(typeof(KeyCode)), k => k != KeyCode.None && !k.ToString().StartsWith("Mouse") && !k.ToString().StartsWith("Joystick"));
				foreach (var key in _keys)
					if (UnityEngine.Input.GetKeyDown(key)) yield return Info(type, (int)key, ControllerElementType.Button, key);
			}
			else if (type == ControllerType.Mouse)
			{
				for (int b = 0; b < 3 && options.allowButtons; b++)
					if (UnityEngine.Input.GetMouseButtonDown(b)) yield return Info(type, b + 3, ControllerElementType.Button, KeyCode.None);
				if (options.allowAxes && !options.ignoreMouseXAxis && Mathf.Abs(UnityEngine.Input.GetAxis("Mouse X")) > 0.5f)
					yield return Info(type, 0, ControllerElementType.Axis, KeyCode.None);
				if (options.allowAxes && !options.ignoreMouseYAxis && Mathf.Abs(UnityEngine.Input.GetAxis("Mouse Y")) > 0.5f)
					yield return Info(type, 1, ControllerElementType.Axis, KeyCode.None);
			}
		}

		private static ControllerPollingInfo Info(ControllerType type, int elementId, ControllerElementType elementType, KeyCode key) => new ControllerPollingInfo
		{
			controllerType = type,
			elementType = elementType,
			elementIdentifierId = elementId,
			elementIdentifierName = ActionElementMap.ElementName(type, elementId),
			keyboardKey = key,
		};

		private void Assign(ControllerPollingInfo info)
		{
			var context = _context;
			var map = context.controllerMap;
			var replace = context.actionElementMapToReplace != null && map.elements.Contains(context.actionElementMapToReplace) ? context.actionElementMapToReplace : null;
			// A conflict is settled at once by defaultActionWhenConflictFound and only within this
			// one map; this stub has no conflict event, unlike Rewired, which raises
			// ConflictFoundEvent so a listener can pick the response.
			if (options.checkForConflicts)
			{
				bool conflict = map.elements.Exists(e => e != replace && e.elementIdentifierId == info.elementIdentifierId);
				if (conflict && options.defaultActionWhenConflictFound == ConflictResponse.Cancel)
				{
					Stop();
					return;
				}
				if (conflict && options.defaultActionWhenConflictFound == ConflictResponse.Replace)
					map.elements.RemoveAll(e => e != replace && e.elementIdentifierId == info.elementIdentifierId);
			}
			var pole = context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
			var elementMap = replace ?? map.Add(context.actionId, info.elementIdentifierId, pole);
			elementMap.Set(context.actionId, map.controllerType, info.elementIdentifierId, pole);
			InputMappedEvent?.Invoke(new InputMappedEventData { actionElementMap = elementMap });
			Stop();
		}
	}
}
