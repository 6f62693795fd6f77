using System;
using I2.Loc;
using Quantum.Retimed.Util;
using UnityEngine;

public class UISlider : UIElement
{
	// Note to self: 
	// There are two layers of abstraction in this component, there is the range, the Index or Value and the displayed 'ValueName'
	// The 'Value' is chosen by finding the _valueCount and to 'equally' space the values according to the min and maximum
	// From that we can find the Representing value name, which also takes care of a possible gap when having large "PreRange" values
	// (besides the pointer percentage you could think of it as a ui version of a delta time physics collision resolution)
	
	[Serializable]
	public struct SliderValue
	{
		public bool Term;
		[TermsPopup("")]
		public string TermValue;
		public string RawValue;

		public void SetValues(ref string term, ref string rawValue)
		{
			if (Term)
				term = TermValue;
			else
				rawValue = RawValue;
		}
	}
	
	public int SingleStepDistance = 1;
	public int MultiStepDistance = 1;
	public int DefaultIndex = -1;
	
	private int _value;
	public int Value
	{
		
		get => _value; set
		{
			// Example: 1 pre, range 0 to 10, 1 post gives _valueCount 12. Value 0 shows Pre[0],
			// values 1 to 10 show 0 to 9, and value 11 shows Post[0].
			_value = Mathf.Clamp(value, 0, _valueCount-1);

			float t = Mathf.InverseLerp(0f, _valueCount-1, _value);
			Handle.anchorMin = new Vector2(t, 0);
			Handle.anchorMax = new Vector2(t, 1);

			//MultiTextUpdate:
			string localizedPrefix = "", localizedName = "", rawName = "";
			// Pre values are checked first and win if the counts overlap.
			if (_value < PreRangeValues.Length)
				PreRangeValues[_value].SetValues(ref localizedName, ref rawName);
			else if (_value >= _valueCount - PostRangeValues.Length)
				PostRangeValues[_value - (_valueCount - PostRangeValues.Length)].SetValues(ref localizedName, ref rawName);
			else
			{
				string valueString = (_value - PreRangeValues.Length + RangeStart).ToString();
				// With a term postfix, the number becomes the term prefix of the localized text.
				if (ValuePostFix.Term)
				{
					localizedPrefix = valueString;
					localizedName = ValuePostFix.TermValue;
				}
				else
					rawName = valueString + ValuePostFix.RawValue;
			}
			
			if (ValueDisplay.LocalizeText != null)
			{
				ValueDisplay.LocalizeText.TermPrefix = localizedPrefix;
				ValueDisplay.LocalizeText.SetTerm(localizedName);
			}

			if (ValueDisplay.LocalizeBackground != null)
			{
				ValueDisplay.LocalizeBackground.TermPrefix = localizedPrefix;
				ValueDisplay.LocalizeBackground.SetTerm(localizedName);
			}

			// Raw text is applied only when present. It is reversed for right-to-left languages
			// unless the text opts out.
			if (rawName != "")
			{
				if (I2.Loc.LocalizationManager.IsRight2Left && ValueDisplay.LocalizeText != null && !ValueDisplay.LocalizeText.IgnoreRTL)
					rawName = I2.Loc.I2Utils.ReverseText(rawName);
				ValueDisplay.TrySetText(rawName);
			}
			
			InvokeOnValueUpdate();
		}
	}

	public RectTransform Handle;
	public RectTransform HandleBackground;
	public RectTransform DefaultValueHandle;
	public MultiText ValueDisplay;

	public SliderValue[] PreRangeValues;
	public int RangeStart;
	public int RangeEnd;
	public SliderValue ValuePostFix;
	public SliderValue[] PostRangeValues;

	private int _valueCount;

	public override void Init()
	{
		base.Init();
		// RangeEnd is exclusive. Value cannot be clamped correctly until this count is set.
		_valueCount = PreRangeValues.Length + (RangeEnd - RangeStart) + PostRangeValues.Length;
		HandleBackground = HandleBackground.SelectFirstNonNull(HoverArea, (RectTransform) transform);

		// A negative DefaultIndex hides the default marker.
		DefaultValueHandle.gameObject.SetActive(DefaultIndex >= 0);
		float t = Mathf.InverseLerp(0f, _valueCount-1, DefaultIndex);
		DefaultValueHandle.anchorMin = new Vector2(t, 0);
		DefaultValueHandle.anchorMax = new Vector2(t, 1);
	}

	public const float INITIAL_DELAY = 0.2f;
	public const float CONSECUTIVE_DELAY = 0.1f;

	public ValueChangeEvent OnValueChange;
	private float _nextPosibleHandleMove;
	private bool _isDragging;

	[Serializable]
	public class ValueChangeEvent : UnityEngine.Events.UnityEvent<int> { }

	public override bool OnNavigation(UIInput input)
	{
		// Hold is checked first. Repeats are added to the previous timestamp, so a press at 1.0
		// moves again at 1.2, 1.3, 1.4 regardless of frame timing.
		if (input.HoldNavigateLeft || input.HoldNavigateRight)
		{
			if (_nextPosibleHandleMove < Time.unscaledTime)
			{
				Navigate(MultiStepDistance, input.HoldNavigateRight, true);
				_nextPosibleHandleMove += CONSECUTIVE_DELAY;
			}
			return true;
		}

		if (input.NavigateLeft || input.NavigateRight)
		{
			_nextPosibleHandleMove = Time.unscaledTime + INITIAL_DELAY;
			Navigate(SingleStepDistance, input.NavigateRight, false);
			return true;
		}

		return false;
	}

	public void Navigate(int amount, bool right, bool repeated)
	{
		int prevValue = Value;
		Value += amount * right.ToOneMinusOne();

		if (prevValue != Value)
		{
			OnValueChange.Invoke(Value);

			// for better audio effect we choose the sound if its '/ tick' or '|/ tick'
			Game.PlaySound( repeated ? Game.Assets.AudioSettings.MenuSliderTick : Game.Assets.AudioSettings.MenuSingleSliderTick);
		}
	}

	public override void OnPress(UIInput input)
	{
		base.OnPress(input);
		// Dragging only starts if the press lands inside HandleBackground.
		_isDragging = RectTransformUtility.RectangleContainsScreenPoint(HandleBackground, input.MousePosition, Game.Current.References.Camera);
	}

	public override void OnClick(UIInput input)
	{
		base.OnClick(input);
		_isDragging = false;
	}

	public override void Unselect()
	{
		base.Unselect();
		_isDragging = false;
	}

	public override void OnDrag(UIInput input)
	{
		base.OnDrag(input);
		if (!_isDragging)
			return;

		int prevValue = Value;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(HandleBackground, input.MousePosition, Game.Current.References.Camera, out Vector2 localMP);
		Rect rect = HandleBackground.rect;
		// InverseLerp clamps to 0..1. With 12 values, a pointer at the midpoint gives round(5.5) =
		// 6.
		Value = Mathf.RoundToInt(Mathf.InverseLerp(rect.min.x, rect.max.x, localMP.x) * (_valueCount - 1));
		
		if(prevValue != Value)
			OnValueChange.Invoke(Value);
	}
}
