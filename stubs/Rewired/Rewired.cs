// Stand-in for Rewired (input library): players, actions, controller maps read through UnityEngine.Input.
using System;
using System.Collections.Generic;
using Rewired.Data;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick, Noncontroller, Controller }
	public enum AxisRange { Full, Positive, Negative }
	public enum Pole { Positive, Negative }
	public enum InputActionType { Axis, Button }
	public enum ControllerElementType { Axis, Button }

	public sealed class InputAction
	{
		public int id;
		public string name;
		public InputActionType type;
		public int categoryId;
		public string descriptiveName;
		public string positiveDescriptiveName;
		public string negativeDescriptiveName;
		public bool userAssignable;
	}

	public struct ControllerPollingInfo
	{
		public ControllerType controllerType;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public string elementIdentifierName;
		public KeyCode keyboardKey;
	}

	public sealed class ActionElementMap
	{
		private static int _nextId;
		public readonly int id = ++_nextId;
		public int actionId;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public string elementIdentifierName;
		public KeyCode keyCode;
		public AxisRange axisRange;
		public Pole axisContribution;
		public ControllerMap controllerMap { get; internal set; }

		internal ActionElementMap(ControllerMap map) { controllerMap = map; }

		internal void Set(int action, ControllerType type, int elementId, Pole pole)
		{
			actionId = action;
			elementIdentifierId = elementId;
			axisContribution = pole;
			keyCode = type == ControllerType.Keyboard ? (KeyCode)elementId : KeyCode.None;
			elementType = type == ControllerType.Mouse && elementId < 3 ? ControllerElementType.Axis : ControllerElementType.Button;
			axisRange = elementType == ControllerElementType.Axis ? AxisRange.Full : AxisRange.Positive;
			elementIdentifierName = ElementName(type, elementId);
		}

		internal static string ElementName(ControllerType type, int elementId)
		{
			if (type == ControllerType.Mouse)
				return elementId switch { 0 => "Mouse Horizontal", 1 => "Mouse Vertical", 3 => "Left Mouse Button", 4 => "Right Mouse Button", _ => "Mouse Button " + (elementId - 2) };
			var s = ((KeyCode)elementId).ToString();
			if (s.StartsWith("Alpha")) return s.Substring(5);
			var b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (i > 0 && char.IsUpper(s[i]) && char.IsLower(s[i - 1])) b.Append(' ');
				b.Append(s[i]);
			}
			return b.ToString();
		}

		public bool ShowInField(AxisRange range) => range == AxisRange.Full
			|| (range == AxisRange.Positive) == (axisContribution == Pole.Positive);

		private float Sign => axisContribution == Pole.Positive ? 1f : -1f;

		internal float Value()
		{
			var type = controllerMap.controllerType;
			if (type == ControllerType.Keyboard) return UnityEngine.Input.GetKey(keyCode) ? Sign : 0f;
			if (type != ControllerType.Mouse) return 0f;
			if (elementIdentifierId < 3) return Sign * UnityEngine.Input.GetAxis(elementIdentifierId == 0 ? "Mouse X" : "Mouse Y");
			return UnityEngine.Input.GetMouseButton(elementIdentifierId - 3) ? Sign : 0f;
		}

		internal bool Changed(bool down)
		{
			var type = controllerMap.controllerType;
			if (type == ControllerType.Keyboard) return down ? UnityEngine.Input.GetKeyDown(keyCode) : UnityEngine.Input.GetKeyUp(keyCode);
			if (type != ControllerType.Mouse || elementIdentifierId < 3) return false;
			return down ? UnityEngine.Input.GetMouseButtonDown(elementIdentifierId - 3) : UnityEngine.Input.GetMouseButtonUp(elementIdentifierId - 3);
		}
	}

	public sealed class ControllerMap
	{
		public ControllerType controllerType;
		public int categoryId;
		public int layoutId;
		public bool enabled = true;
		internal readonly List<ActionElementMap> elements = new List<ActionElementMap>();

		internal ControllerMap(ControllerType type, int category, int layout)
		{
			controllerType = type;
			categoryId = category;
			layoutId = layout;
		}

		internal ActionElementMap Add(int actionId, int elementId, Pole pole)
		{
			var e = new ActionElementMap(this);
			e.Set(actionId, controllerType, elementId, pole);
			elements.Add(e);
			return e;
		}

		public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
		{
			foreach (var e in elements.ToArray())
				if (e.actionId == actionId) yield return e;
		}

		public bool ContainsElementMap(int elementMapId) => GetElementMap(elementMapId) != null;

		public ActionElementMap GetElementMap(int elementMapId) => elements.Find(e => e.id == elementMapId);

		public bool DeleteElementMap(int elementMapId) => elements.RemoveAll(e => e.id == elementMapId) > 0;

		internal int[][] Elements()
		{
			var list = new int[elements.Count][];
			for (int i = 0; i < list.Length; i++)
				list[i] = new[] { elements[i].actionId, elements[i].elementIdentifierId, (int)elements[i].axisContribution };
			return list;
		}

		public string ToJsonString() => Newtonsoft.Json.JsonConvert.SerializeObject(new { controllerType, categoryId, layoutId, elements = Elements() });
	}

	public sealed class Player
	{
		public readonly int id;
		public readonly ControllerHelper controllers;

		internal Player(int id, bool keyboardAndMouse)
		{
			this.id = id;
			controllers = new ControllerHelper(keyboardAndMouse);
		}

		public sealed class ControllerHelper
		{
			public readonly bool hasKeyboard;
			public readonly bool hasMouse;
			/// <summary>
			/// Always 0 in this stub, unlike Rewired, which counts the joysticks assigned to the
			/// player.
			/// </summary>
			public int joystickCount => 0;
			public readonly MapHelper maps;

			internal ControllerHelper(bool keyboardAndMouse)
			{
				hasKeyboard = hasMouse = keyboardAndMouse;
				maps = new MapHelper(this);
				maps.LoadDefaultMaps(ControllerType.Keyboard);
				maps.LoadDefaultMaps(ControllerType.Mouse);
			}

			internal bool Has(ControllerType type) => type == ControllerType.Keyboard ? hasKeyboard : type == ControllerType.Mouse && hasMouse;

			public sealed class MapHelper
			{
				private readonly ControllerHelper _owner;
				internal readonly List<ControllerMap> all = new List<ControllerMap>();

				internal MapHelper(ControllerHelper owner) { _owner = owner; }

				/// <summary>
				/// The controllerId argument is ignored in this stub; maps are matched only by
				/// type, category and layout.
				/// </summary>
				public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName) =>
					all.Find(m => m.controllerType == controllerType && m.categoryId == DefaultData.CategoryId(categoryName) && m.layoutId == DefaultData.LayoutId(layoutName));

				public IEnumerable<ControllerMap> GetAllMapsInCategory(string categoryName, ControllerType controllerType) =>
					all.FindAll(m => m.controllerType == controllerType && m.categoryId == DefaultData.CategoryId(categoryName));

				public void LoadDefaultMaps(ControllerType controllerType)
				{
					if (!_owner.Has(controllerType)) return;
					all.RemoveAll(m => m.controllerType == controllerType);
					all.AddRange(DefaultData.CreateMaps(controllerType));
				}

				public void AddMap(ControllerType controllerType, int controllerId, ControllerMap map)
				{
					if (!_owner.Has(controllerType) || map == null) return;
					all.RemoveAll(m => m.controllerType == controllerType && m.categoryId == map.categoryId && m.layoutId == map.layoutId);
					map.controllerType = controllerType;
					all.Add(map);
				}

				public void SetMapsEnabled(bool state, string categoryName)
				{
					foreach (var m in all)
						if (m.categoryId == DefaultData.CategoryId(categoryName)) m.enabled = state;
				}

				public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId, int layoutId)
				{
					foreach (var m in all)
						if (m.controllerType == controllerType && m.categoryId == categoryId && m.layoutId == layoutId) m.enabled = state;
				}

				public ActionElementMap GetFirstButtonMapWithAction(int actionId)
				{
					foreach (var m in all)
						foreach (var e in m.elements)
							if (e.actionId == actionId && e.elementType == ControllerElementType.Button) return e;
					return null;
				}
			}
		}

		private float Value(int actionId)
		{
			InputMapper.UpdateAll();
			float buttons = 0f, axes = 0f;
			foreach (var m in controllers.maps.all)
			{
				if (!m.enabled) continue;
				foreach (var e in m.elements)
				{
					if (e.actionId != actionId) continue;
					if (e.elementType == ControllerElementType.Axis) axes += e.Value();
					else buttons += e.Value();
				}
			}
			return Mathf.Clamp(buttons, -1f, 1f) + axes;
		}

		private bool Changed(int actionId, Pole pole, bool down)
		{
			foreach (var m in controllers.maps.all)
			{
				if (!m.enabled) continue;
				foreach (var e in m.elements)
					if (e.actionId == actionId && e.axisContribution == pole && e.Changed(down)) return true;
			}
			return false;
		}

		public bool GetButton(int actionId) => Value(actionId) > 0f;
		public bool GetNegativeButton(int actionId) => Value(actionId) < 0f;
		public bool GetButtonDown(int actionId) => GetButton(actionId) && Changed(actionId, Pole.Positive, true);
		public bool GetNegativeButtonDown(int actionId) => GetNegativeButton(actionId) && Changed(actionId, Pole.Negative, true);
		public bool GetButtonUp(int actionId) => !GetButton(actionId) && Changed(actionId, Pole.Positive, false);
		public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(Value(xAxisActionId), Value(yAxisActionId));
	}

	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly MappingHelper mapping = new MappingHelper();
		public static readonly UserDataStore userDataStore = new UserDataStore();
		/// <summary>
		/// Always true in this stub, unlike Rewired, where it is false until the input manager has
		/// initialized.
		/// </summary>
		public static bool isReady => true;

		static ReInput() { userDataStore.Load(); }

		public sealed class PlayerHelper
		{
			/// <summary>
			/// A fixed set of five players where only the last has keyboard and mouse, unlike
			/// Rewired, which builds players from its editor data.
			/// </summary>
			private readonly Player[] _players = { new Player(0, false), new Player(1, false), new Player(2, false), new Player(3, false), new Player(4, true) };
			public IList<Player> Players => Array.AsReadOnly(_players);
			public Player GetPlayer(int playerId) => playerId >= 0 && playerId < _players.Length ? _players[playerId] : null;
		}

		public sealed class MappingHelper
		{
			/// <summary>
			/// The sort argument is ignored; actions come back in DefaultData order.
			/// </summary>
			public IEnumerable<InputAction> ActionsInCategory(string categoryName, bool sort)
			{
				foreach (var a in DefaultData.Actions)
					if (DefaultData.ActionCategories[a.categoryId] == categoryName) yield return a;
			}
		}
	}
}
