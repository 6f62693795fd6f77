/*
 * A boolean element flipped by each click. Writing Value switches the ToggleOn/ToggleOff substyle.
 * A click raises OnValueChange, then OnValueEnable or OnValueDisable, and plays the click sound; a
 * press plays the pre-click sound.
 */
using Quantum.Retimed.Util;
using UnityEngine;
using UnityEngine.Events;

public class UIToggle : UIElement
{
	private bool _value;
	public bool Value
	{
		get => _value;
		// Writing Value from code updates visuals but raises none of the change events.
		set
		{
			_value = value;
			InvokeOnValueUpdate();
			ApplySubstyle(value ? UIElementSubstate.ToggleOn : UIElementSubstate.ToggleOff);
		}
	}
	
	public ValueChangeEvent OnValueChange;
	public UnityEvent OnValueEnable;
	public UnityEvent OnValueDisable;
	
	[System.Serializable]
	public class ValueChangeEvent : UnityEvent<bool> { }

	public override void OnClick(UIInput input)
	{
		base.OnClick(input);
		// Flipped before the events, so listeners receive the new value.
		Value = !Value;
		OnValueChange.Invoke(Value);

		if (Value)
			OnValueEnable.Invoke();
		else
			OnValueDisable.Invoke();
		
		Game.PlaySound(Game.Assets.AudioSettings.MenuClick);
	}

	public override void OnPress(UIInput input)
	{
		base.OnPress(input);
		Game.PlaySound(Game.Assets.AudioSettings.MenuPreclick);
	}
}
