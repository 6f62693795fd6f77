/*
 * Shared helpers that build UI from code. Every object is a RectTransform GameObject parented at
 * its parent's origin, and controls are stacked, labelled and styled in one fixed pattern. The
 * helpers compose one another: Button, StateButton, Slider and Toggle build on Element, Element
 * builds on Child and Text, and RoundSettingsButton builds on StateButton. Assets are plain
 * in-memory ScriptableObject instances, and every element background shares one lazily created
 * button style.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public static class SceneBuilder
{
	public const float UI_SCALE = 0.01f;

	public static GameObject Child(Transform parent, string name, bool active = true)
	{
		GameObject child = new GameObject(name, typeof(RectTransform));
		// Parenting with worldPositionStays false keeps the new object's default local position,
		// rotation and scale, so it sits at the parent's origin.
		child.transform.SetParent(parent, false);
		child.SetActive(active);
		return child;
	}

	public static T Screen<T>(Transform parent, string name = null) where T : Component
	{
		// Screens start inactive and are named after their component type unless a name is given.
		return Child(parent, name ?? typeof(T).Name, false).AddComponent<T>();
	}

	public static void SetSerialized(object target, string field, object value)
	{
		// The named instance field, public or not, must exist on the target's runtime type, or
		// GetField returns null and the call throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	public static UIPanel Panel(Transform parent, string name, params EGameState[] states)
	{
		// The panel is created inactive, configured, then activated, so its component first
		// becomes active with its states and settings already set.
		UIPanel panel = Child(parent, name, false).AddComponent<UIPanel>();
		panel.ActiveStates = states;
		panel.ForceActiveElement = EForeActiveElement.ControllerOnly;
		panel.InputDisablePeriode = 0.2f;
		panel.gameObject.SetActive(true);
		return panel;
	}

	public static T Element<T>(Transform parent, string label) where T : UIElement
	{
		// The count is read before the new child is added, so elements stack downward 120 apart
		// from y 300. The first child lands at 300 and the third at 60, and any earlier
		// non-element children also count.
		int index = parent.childCount;
		T element = Child(parent, label).AddComponent<T>();
		RectTransform rect = (RectTransform)element.transform;
		rect.sizeDelta = new Vector2(600, 100);
		rect.localPosition = new Vector3(0, 300 - index * 120, 0);
		element.Label = Text(element.transform, label);
		// Each element's background image uses the shared button style.
		Child(element.transform, "Background").AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<ElementStyle>().Style = ButtonStyle;
		return element;
	}

	public static ButtonDisplay Glyph(Transform parent, ButtonType type)
	{
		ButtonDisplay glyph = Child(parent, "Glyph").AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<ButtonDisplay>();
		glyph.Type = type;
		return glyph;
	}

	static UIStyle _buttonStyle;

	static UIStyle ButtonStyle
	{
		get
		{
			// The style is created on first use and then reused by every later element through the
			// static field.
			if (_buttonStyle == null)
			{
				_buttonStyle = Asset<UIStyle>("ButtonStyle");
				_buttonStyle.Elements = new[]
				{
					new UIStyle.ElementStyleSettings
					{
						Type = UIStyle.ValueType.Color,
						Color = new UIStyle.ElementColor { Default = Color.white, Hover = Color.yellow, Press = Color.gray, Inactive = Color.black }
					}
				};
			}
			return _buttonStyle;
		}
	}

	public static Sprite BlankSprite(string name)
	{
		// Uses a 1 by 1 texture with the pivot at the bottom-left corner.
		Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		sprite.name = name;
		return sprite;
	}

	public static UIButton Button(Transform parent, string label, UnityAction onClick)
	{
		UIButton button = Element<UIButton>(parent, label);
		button.OnButtonClick.AddListener(onClick);
		return button;
	}

	public static UIButton StateButton(Transform parent, string label, EGameState state)
	{
		UIButton button = Element<UIButton>(parent, label);
		ChangeGameState change = button.gameObject.AddComponent<ChangeGameState>();
		change.State = state;
		button.OnButtonClick.AddListener(change.Execute);
		return button;
	}

	public static UIButton RoundSettingsButton(Transform parent, string label, EGameState state, Action<ChangeRoundSettings> configure)
	{
		UIButton button = StateButton(parent, label, state);
		ChangeRoundSettings change = button.gameObject.AddComponent<ChangeRoundSettings>();
		configure(change);
		// Drops the listener that StateButton added and re-adds it after the round settings, so
		// Execute on ChangeRoundSettings runs before the state change. Any other listener on the
		// button is also cleared.
		button.OnButtonClick.RemoveAllListeners();
		button.OnButtonClick.AddListener(change.Execute);
		button.OnButtonClick.AddListener(button.GetComponent<ChangeGameState>().Execute);
		return button;
	}

	public static MultiText Text(Transform parent, string text)
	{
		MultiText multiText = Child(parent, "Label").AddComponent<MultiText>();
		multiText.TMPText = multiText.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
		multiText.TMPBackground = Child(multiText.transform, "Background").AddComponent<TMPro.TextMeshProUGUI>();
		multiText.Text = text;
		return multiText;
	}

	public static UISlider Slider(Transform parent, string label, UnityAction<int> onChange)
	{
		UISlider slider = Element<UISlider>(parent, label);
		slider.RangeEnd = 101;
		slider.DefaultIndex = 100;
		slider.Handle = (RectTransform)Child(slider.transform, "Handle").transform;
		slider.HandleBackground = (RectTransform)Child(slider.transform, "HandleBackground").transform;
		// The handle background gets the element's full 600 by 100 size, while the handle and
		// default value handle keep their defaults.
		slider.HandleBackground.sizeDelta = new Vector2(600, 100);
		slider.DefaultValueHandle = (RectTransform)Child(slider.transform, "DefaultValueHandle").transform;
		slider.ValueDisplay = Text(slider.transform, "");
		slider.OnValueChange.AddListener(onChange);
		return slider;
	}

	public static UIToggle Toggle(Transform parent, string label, UnityAction<bool> onChange)
	{
		UIToggle toggle = Element<UIToggle>(parent, label);
		toggle.OnValueChange.AddListener(onChange);
		return toggle;
	}

	public static T Asset<T>(string name) where T : ScriptableObject
	{
		T asset = ScriptableObject.CreateInstance<T>();
		asset.name = name;
		return asset;
	}
}
