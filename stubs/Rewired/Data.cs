// Stand-in for Rewired's data (input library): the game's actions, default keyboard/mouse maps and the saved user maps.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Rewired.Data.Mapping;
using UnityEngine;

namespace Rewired.Data
{
	public sealed class UserDataStore
	{
		private sealed class SavedMap
		{
			public int Player;
			public ControllerType Type;
			public int Category;
			public int Layout;
			public bool Enabled;
			public int[][] Elements;
		}

		private static string FilePath => Path.Combine(Application.persistentDataPath, "ControllerMaps.json");

		public void Save()
		{
			var saved = new List<SavedMap>();
			foreach (var player in ReInput.players.Players)
				foreach (var m in player.controllers.maps.all)
					saved.Add(new SavedMap { Player = player.id, Type = m.controllerType, Category = m.categoryId, Layout = m.layoutId, Enabled = m.enabled, Elements = m.Elements() });
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(saved));
		}

		public void Load()
		{
			if (!File.Exists(FilePath)) return;
			List<SavedMap> saved;
			try { saved = JsonConvert.DeserializeObject<List<SavedMap>>(File.ReadAllText(FilePath)); }
			catch (JsonException) { return; }
			catch (IOException) { return; }
			foreach (var s in saved ?? new List<SavedMap>())
			{
				var player = ReInput.players.GetPlayer(s.Player);
				if (player == null || s.Elements == null) continue;
				var map = new ControllerMap(s.Type, s.Category, s.Layout) { enabled = s.Enabled };
				foreach (var e in s.Elements)
					if (e != null && e.Length == 3) map.Add(e[0], e[1], (Pole)e[2]);
				player.controllers.maps.AddMap(s.Type, 0, map);
			}
		}
	}
}

namespace Rewired.Data.Mapping
{
	internal static class DefaultData
	{
		internal static readonly string[] ActionCategories = { "Default", "InGame" };
		private static readonly string[] MapCategories = { "Default", "Menu", null, null, "MenuLetters" };
		private static readonly string[] Layouts = { "Default" };

		internal static int CategoryId(string name) => Array.IndexOf(MapCategories, name);
		internal static int LayoutId(string name) => Array.IndexOf(Layouts, name);

		private static InputAction A(int id, string name, InputActionType type, int category, string descriptive, string positive = null, string negative = null) =>
			new InputAction { id = id, name = name, type = type, categoryId = category, descriptiveName = descriptive, positiveDescriptiveName = positive, negativeDescriptiveName = negative, userAssignable = category == 1 };

		private const InputActionType Axis = InputActionType.Axis, Button = InputActionType.Button;

		internal static readonly InputAction[] Actions =
		{
			A(0, "Horizontal", Axis, 1, "Move", "Move Right", "Move Left"),
			A(1, "Vertical", Axis, 1, "Look", "Look Up", "Duck"),
			A(2, "Jump", Button, 1, "Jump"),
			A(3, "Fire", Button, 1, "Fire"),
			A(4, "Dash", Button, 1, "Dash"),
			A(5, "Start", Button, 0, "Pause"),
			A(6, "Back", Button, 0, "World Pause"),
			A(7, "UiAccept", Button, 0, "Confirm"),
			A(8, "Slide", Button, 1, "Slide"),
			A(9, "UiRight", Axis, 0, "Navigate Horizontal"),
			A(10, "UiAbort", Button, 0, "Abort"),
			A(11, "R_Horizontal", Axis, 0, "Aim Horizontal"),
			A(12, "R_Vertical", Axis, 0, "Aim Vertical"),
			A(13, "UiUp", Axis, 0, "Navigate Vertical"),
			A(14, "UiChangeModifier", Button, 0, "Change Modifier"),
			A(19, "ActionTop1", Button, 0, "Action Top 1"),
			A(20, "ActionTop2", Button, 0, "Action Top 2"),
			A(21, "QuickChat2", Button, 0, "Quick Chat 2"),
			A(22, "QuickChat3", Button, 0, "Quick Chat 3"),
			A(23, "QuickChat1", Button, 0, "Quick Chat 1"),
			A(24, "QuickChat4", Button, 0, "Quick Chat 4"),
		};

		private static readonly (int category, int action, KeyCode key, Pole pole)[] KeyboardDefaults =
		{
			(0, 0, KeyCode.D, Pole.Positive), (0, 0, KeyCode.A, Pole.Negative), (0, 0, KeyCode.RightArrow, Pole.Positive), (0, 0, KeyCode.LeftArrow, Pole.Negative),
			(0, 1, KeyCode.W, Pole.Positive), (0, 1, KeyCode.S, Pole.Negative), (0, 1, KeyCode.UpArrow, Pole.Positive), (0, 1, KeyCode.DownArrow, Pole.Negative),
			(0, 2, KeyCode.Space, Pole.Positive), (0, 4, KeyCode.LeftShift, Pole.Positive), (0, 8, KeyCode.LeftControl, Pole.Positive),
			(0, 23, KeyCode.Alpha1, Pole.Positive), (0, 21, KeyCode.Alpha2, Pole.Positive), (0, 22, KeyCode.Alpha3, Pole.Positive), (0, 24, KeyCode.Alpha4, Pole.Positive),
			(1, 9, KeyCode.RightArrow, Pole.Positive), (1, 9, KeyCode.LeftArrow, Pole.Negative), (1, 13, KeyCode.UpArrow, Pole.Positive), (1, 13, KeyCode.DownArrow, Pole.Negative),
			(1, 7, KeyCode.Return, Pole.Positive), (1, 7, KeyCode.KeypadEnter, Pole.Positive), (1, 10, KeyCode.Escape, Pole.Positive), (1, 5, KeyCode.P, Pole.Positive),
			(1, 14, KeyCode.Tab, Pole.Positive),
			(4, 9, KeyCode.D, Pole.Positive), (4, 9, KeyCode.A, Pole.Negative), (4, 13, KeyCode.W, Pole.Positive), (4, 13, KeyCode.S, Pole.Negative),
			(4, 7, KeyCode.Space, Pole.Positive), (4, 6, KeyCode.Backspace, Pole.Positive), (4, 19, KeyCode.Q, Pole.Positive), (4, 20, KeyCode.E, Pole.Positive),
		};

		private static readonly (int action, int element, Pole pole)[] MouseDefaults =
		{
			(3, 3, Pole.Positive), (4, 4, Pole.Positive), (11, 0, Pole.Positive), (12, 1, Pole.Positive),
		};

		internal static List<ControllerMap> CreateMaps(ControllerType type)
		{
			var maps = new List<ControllerMap>();
			if (type == ControllerType.Keyboard)
			{
				foreach (int category in new[] { 0, 1, 4 })
				{
					var map = new ControllerMap(type, category, 0);
					foreach (var d in KeyboardDefaults)
						if (d.category == category) map.Add(d.action, (int)d.key, d.pole);
					maps.Add(map);
				}
			}
			else if (type == ControllerType.Mouse)
			{
				var map = new ControllerMap(type, 0, 0);
				foreach (var d in MouseDefaults) map.Add(d.action, d.element, d.pole);
				maps.Add(map);
			}
			return maps;
		}
	}
}
