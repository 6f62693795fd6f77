// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and Canvas: holders of what the code sets; sliders clamp and fire onValueChanged; a vertical layout group stacks its children.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public Camera worldCamera;
		public float planeDistance = 100;
		public float scaleFactor = 1;
		public int sortingOrder;
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public bool IsActive() => enabled && gameObject.activeInHierarchy;
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		float _fillAmount = 1;
		public Sprite sprite;
		public Type type;
		public bool preserveAspect;

		public float fillAmount
		{
			get => _fillAmount;
			set => _fillAmount = Mathf.Clamp01(value);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public bool supportRichText = true;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	public class Slider : Selectable
	{
		float _value;
		public float minValue;
		public float maxValue = 1;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();
		public class SliderEvent : UnityEvent<float> { }

		public float normalizedValue
		{
			get => Mathf.Approximately(minValue, maxValue) ? 0 : Mathf.InverseLerp(minValue, maxValue, value);
			set => this.value = Mathf.Lerp(minValue, maxValue, value);
		}

		public float value
		{
			get => wholeNumbers ? Mathf.Round(_value) : _value;
			set => Set(value, true);
		}

		public void SetValueWithoutNotify(float input) => Set(input, false);

		void Set(float input, bool notify)
		{
			float next = Mathf.Clamp(input, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
			if (wholeNumbers) next = Mathf.Round(next);
			if (next == _value) return;
			_value = next;
			if (notify) onValueChanged.Invoke(next);
		}
	}

	public class Scrollbar : Selectable
	{
		float _value;
		public float size = 0.2f;
		public ScrollEvent onValueChanged = new ScrollEvent();
		public class ScrollEvent : UnityEvent<float> { }

		public float value
		{
			get => _value;
			set
			{
				float next = Mathf.Clamp01(value);
				if (next == _value) return;
				_value = next;
				onValueChanged.Invoke(next);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public Scrollbar verticalScrollbar;
		public float verticalNormalizedPosition;
	}

	public class InputField : Selectable
	{
		string _text = "";
		public int characterLimit;
		public int caretPosition;
		public bool isFocused { get; private set; }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		public string text
		{
			get => _text;
			set
			{
				var next = value ?? "";
				if (characterLimit > 0 && next.Length > characterLimit) next = next.Substring(0, characterLimit);
				if (next == _text) return;
				_text = next;
				caretPosition = Math.Min(caretPosition, _text.Length);
				onValueChanged.Invoke(_text);
			}
		}

		public void ActivateInputField() => isFocused = true;

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(_text);
		}

		public void MoveTextEnd(bool shift) => caretPosition = _text.Length;
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
	}

	public class VerticalLayoutGroup : UIBehaviour
	{
		public float spacing;

		private void LateUpdate()
		{
			float y = ((RectTransform)transform).rect.yMax;
			foreach (Transform child in transform)
			{
				if (!child.gameObject.activeSelf || !(child is RectTransform rect)) continue;
				rect.localPosition = new Vector3(rect.localPosition.x, y - rect.sizeDelta.y * 0.5f, rect.localPosition.z);
				y -= rect.sizeDelta.y + spacing;
			}
		}
	}
}
