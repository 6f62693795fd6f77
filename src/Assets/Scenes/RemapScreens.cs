/*
 * Builds the keyboard and controller button remap screens. Each is a hidden screen holding a panel
 * that is active in both its menu remap state and its in-game remap state. Both screens use the
 * same helpers: a vertical list of rows, a row prefab, a hidden overlay with a title, and a back
 * button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class RemapScreens
{
	public static void Build(Transform canvas)
	{
		ButtonRemap keyboard = Screen<ButtonRemap>(canvas);
		keyboard.Panel = Panel(keyboard.transform, "Panel", EGameState.ButtonRemap, EGameState.IngameButtonRemap);
		keyboard.Root = Rows(keyboard.Panel.transform);
		keyboard.ButtonPrefab = Engine.Prefab(() => Row<UIButton>());
		keyboard.OverlayTitle = Overlay(keyboard.Panel.transform, out keyboard.OverlayRoot);
		Back(keyboard.Panel.transform);

		ControllerButtonRemap controller = Screen<ControllerButtonRemap>(canvas);
		controller.Panel = Panel(controller.transform, "Panel", EGameState.ControllerButtonRemap, EGameState.IngameControllerButtonRemap);
		controller.Root = Rows(controller.Panel.transform);
		controller.ButtonPrefab = Engine.Prefab(() =>
		{
			// A controller row adds a separate button 400 units to the right, with its own empty
			// label, and that button is the row's only entry in Buttons.
			ButtonRemapRow row = Row<ButtonRemapRow>();
			UIButton button = Child(row.transform, "Button").AddComponent<UIButton>();
			button.transform.localPosition = new Vector3(400, 0, 0);
			button.Label = Text(button.transform, "");
			row.Buttons = new[] { button };
			return row;
		});
		controller.OverlayTitle = Overlay(controller.Panel.transform, out controller.OverlayRoot);
		Back(controller.Panel.transform);
	}

	static Transform Rows(Transform panel)
	{
		GameObject root = Child(panel, "Rows");
		root.transform.localPosition = new Vector3(0, 500, 0);
		root.AddComponent<VerticalLayoutGroup>().spacing = 20;
		return root.transform;
	}

	/// <summary>
	/// Creates a loose 600 by 100 object and sets its Label field by reflection. T must declare a
	/// field named Label, or SetSerialized throws.
	/// </summary>
	static T Row<T>() where T : Component
	{
		T row = new GameObject("Row", typeof(RectTransform)).AddComponent<T>();
		((RectTransform)row.transform).sizeDelta = new Vector2(600, 100);
		SetSerialized(row, "Label", Text(row.transform, ""));
		return row;
	}

	static TextMeshProUGUI Overlay(Transform panel, out GameObject root)
	{
		root = Child(panel, "Overlay", false);
		return Child(root.transform, "Title").AddComponent<TextMeshProUGUI>();
	}

	static void Back(Transform panel)
	{
		// Element positions each element from the child count, but the back button is moved here
		// to sit low in the panel.
		Element<BackButton>(panel, "Menu/Back").transform.localPosition = new Vector3(0, -700, 0);
	}
}
