/*
 * A picker stepping through the string Items with backward and forward arrows. Navigation along
 * InputDirection, or a mouse press and release on one arrow, moves Index by one. Every write to
 * Index or Items runs SaniticeValuesAndUpdateVisuals, which wraps or clamps the index and restyles
 * the arrows and text. OnValueChange fires only when navigation actually changes the index.
 */
using System;
using I2.Loc;
using Quantum.Retimed.Util;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

public class UISelection : UIElement
{
    /// <summary>
    /// With Loop the index wraps past either end and neither arrow is shown as inactive.
    /// </summary>
    [Header("Settings")]
    public bool Loop;
    
    /// <summary>
    /// Navigation on this axis is consumed to change the value; the other axis still moves focus.
    /// </summary>
    public EInputDirection InputDirection;
    public enum EInputDirection
    {
        Horizontal,
        Vertical
    }
    
    [Header("References")]
    public MultiText ItemText;
    public UIElementBase BackwardsArrow;
    public UIElementBase ForwardArrow;

    
	/// <summary>
	/// -1 means no items; otherwise it is kept inside the item range by sanitising.
	/// </summary>
	private int _index = -1;
	public int Index
	{
		get => _index;
		set
		{
			// InvokeOnValueUpdate runs before sanitising, so it sees the raw assigned value.
			_index = value;
			InvokeOnValueUpdate();
			SaniticeValuesAndUpdateVisuals();
		}
	}

	/// <summary>
	/// The arrow under the pointer at press time: True for forward, False for backward, Null for
	/// neither.
	/// </summary>
	private Tristate _pressState;

	/// <summary>
	/// When set, each entry of Items is assigned as a localization term instead of as literal text.
	/// </summary>
	public bool UseLocalizationTerm;
	[TermsPopup("")]
	[SerializeField] private string[] _items;
	public string[] Items
	{
		get => _items;
		set
		{
			_items = value;
			InvokeOnValueUpdate();
			SaniticeValuesAndUpdateVisuals();
		}
	}

	public ValueChangeEvent OnValueChange;

	[Serializable]
	public class ValueChangeEvent : UnityEngine.Events.UnityEvent<int> { }


	public override void Init()
	{
		base.Init();
		BackwardsArrow.Init();
		ForwardArrow.Init();
		SaniticeValuesAndUpdateVisuals();
	}

	public override bool OnNavigation(UIInput input)
	{
		switch (InputDirection)
		{
			case EInputDirection.Horizontal:
				if (input.NavigateLeft || input.NavigateRight)
				{
					// Right counts as forward. Holding either direction marks the step as
					// repeated, which only changes the tick sound.
					Navigate(input.NavigateRight, input.HoldNavigateLeft || input.HoldNavigateRight);
					return true;
				}
				break;
			case EInputDirection.Vertical:
				if (input.NavigateUp || input.NavigateDown)
				{
					// In vertical mode, down counts as forward.
					Navigate(input.NavigateDown, input.HoldNavigateUp || input.HoldNavigateDown);
					return true;
				}
				break;
		}

		// Returning false lets the collection move focus instead.
		return false;
	}

	public override void OnHoverEnter()
	{
		base.OnHoverEnter();
		SaniticeValuesAndUpdateVisuals();
	}

	public override void Unselect()
	{
		base.Unselect();
		SaniticeValuesAndUpdateVisuals();
	}

	public override void OnPress(UIInput input)
	{
		// Only mouse input can produce a non-Null result, so controller confirm changes nothing
		// here.
		_pressState = GetNavigationDirection(input);
		if (_pressState.IsNotNull())
		{
			if (_pressState)
				ForwardArrow.ApplyStyle(UIElementState.Press);
			else
				BackwardsArrow.ApplyStyle(UIElementState.Press);
		}
	}

	public override void OnClick(UIInput input)
	{
		base.OnClick(input);

		Tristate navigateRight = GetNavigationDirection(input);
		// Press and release must land on the same arrow. Pressing forward and releasing over
		// backward does nothing.
		if (navigateRight == _pressState && navigateRight.IsNotNull())
			Navigate(navigateRight, false);

		SaniticeValuesAndUpdateVisuals();
	}

	public Tristate GetNavigationDirection(UIInput input)
	{
		if (input.InputType == InputType.Mouse)
		{
			if (ForwardArrow != null && CanNavigateForward() &&
				RectTransformUtility.RectangleContainsScreenPoint(ForwardArrow.transform as RectTransform,
					input.MousePosition, Game.Current.References.Camera))
				return Tristate.True;

			if (BackwardsArrow != null && CanNaviagetBackwards() &&
				RectTransformUtility.RectangleContainsScreenPoint(BackwardsArrow.transform as RectTransform,
					input.MousePosition, Game.Current.References.Camera))
				return Tristate.False;
		}

		return Tristate.Null;
	}

	public void Navigate(bool right, bool repeated)
	{
		int prevIndex = Index;
		// The Index setter sanitises, so at an end without Loop the index stays the same and
		// nothing fires. With Loop and 3 items, index 2 plus one wraps to 0.
		Index += right.ToOneMinusOne();

		if (prevIndex != Index)
		{
			OnValueChange.Invoke(_index);

			// for better audio effect we choose the sound if its '/ tick' or '|/ tick'
			Game.PlaySound(repeated ? Game.Assets.AudioSettings.MenuSliderTick : Game.Assets.AudioSettings.MenuSingleSliderTick);
		}
	}

	public void SaniticeValuesAndUpdateVisuals()
	{
		// With no items, both arrows are inactive, the text is cleared and the index becomes -1.
		if (Items == null || Items.Length == 0)
		{
			BackwardsArrow.ApplyStyle(UIElementState.Inactive);
			ForwardArrow.ApplyStyle(UIElementState.Inactive);
			ItemText.TrySetText("");
			_index = -1;
			return;
		}

		// Without Loop the index is clamped into [0, Length-1]; for example, 5 with 3 items gives
		// 2.
		_index = Loop ? _index.WrappingModulo(Items.Length) : Mathf.Clamp(_index, 0, Items.Length - 1);

		// A usable arrow takes the element's current State, so it follows hover and press styling.
		BackwardsArrow.ApplyStyle(CanNaviagetBackwards() ? State : UIElementState.Inactive);
		ForwardArrow.ApplyStyle(CanNavigateForward() ? State : UIElementState.Inactive);

		if (UseLocalizationTerm)
			ItemText.Term = Items[_index];
		else
			ItemText.TrySetText(Items[_index]);
	}

	private bool CanNavigateForward()
	{
		// A null Items counts as 0 items.
		return Loop || _index < (Items?.Length ?? 0) - 1;
	}

	private bool CanNaviagetBackwards()
	{
		return Loop || _index > 0;
	}
}
