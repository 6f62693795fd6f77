// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and Canvas: holders of what the code sets; sliders clamp and fire onValueChanged; a vertical layout group stacks its children.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float _fillAmount = 1;
		public Sprite sprite;

		public float fillAmount
		{
			get => _fillAmount;
			set => _fillAmount = Mathf.Clamp01(value);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public class Text : MaskableGraphic
	{
		public string text = "";
	}

	public class Selectable : UIBehaviour { }

	public class Slider : Selectable
	{
		float _value;
		public float minValue;
		public float maxValue = 1;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();
		public class SliderEvent : UnityEvent<float> { }

		public float value
		{
			get => wholeNumbers ? Mathf.Round(_value) : _value;
			set => Set(value, true);
		}

		void Set(float input, bool notify)
		{
			float next = Mathf.Clamp(input, Math.Min(minValue, maxValue), Math.Max(minValue, maxValue));
			if (wholeNumbers) next = Mathf.Round(next);
			if (next == _value) return;
			_value = next;
			if (notify) onValueChanged.Invoke(next);
		}
	}

	public class Scrollbar : Selectable { }

	public class ScrollRect : UIBehaviour { }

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

		/// <summary>
		/// Focuses at once, whereas Unity activates the field on its next update.
		/// </summary>
		public void ActivateInputField() => isFocused = true;

		public void DeactivateInputField()
		{
			if (!isFocused) return;
			isFocused = false;
			onEndEdit.Invoke(_text);
		}

		public void MoveTextEnd(bool shift) => caretPosition = _text.Length;
	}

	public class LayoutElement : UIBehaviour { }

	public class VerticalLayoutGroup : UIBehaviour
	{
		public float spacing;

		/// <summary>
		/// Only places active RectTransform children top-down by sizeDelta.y and spacing each
		/// LateUpdate, whereas Unity's group also applies padding, alignment and child sizing
		/// during layout rebuilds.
		/// </summary>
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
