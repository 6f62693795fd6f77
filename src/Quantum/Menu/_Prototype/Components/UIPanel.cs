/*
 * A menu panel that joins the game's state handling while the current state is in ActiveStates. It
 * owns a UIElementCollection built from all child UIElements, inactive ones included, and forwards
 * each frame's input to it unless Disabled. On entering a state it resets focus (first element for
 * non-mouse input, none for mouse) and, for InputDisablePeriode seconds, passes neutral input
 * instead.
 */
using System;
using UnityEngine;

public class UIPanel : MonoBehaviour, IState
{
	public bool Disabled;
	public EGameState[] ActiveStates;
	public EForeActiveElement ForceActiveElement;

	public float InputDisablePeriode;
	public int Priority => 50;

	[NonSerialized] public UIElementCollection Elements;
	private float _stateEnter;

	public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
	{
		for (int i = 0; i < ActiveStates.Length; i++)
			if (ActiveStates[i] == state)
				return true;
		return false;
	}

	public void Init()
	{
		UIElement[] elements = GetComponentsInChildren<UIElement>(true);
		Elements = new UIElementCollection(elements, ForceActiveElement );
	}
	
	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		// Navigating back keeps the previous focus and does not restart the input-disable window.
		if (!Game.Current.IsNavigatingBack)
		{
			_stateEnter = Time.unscaledTime;
			Elements.ResetSelection(Game.Current.UIInput.InputType != InputType.Mouse);
		}
		// Notifies other components on this GameObject; with DontRequireReceiver, having none is
		// not an error.
		SendMessage("OnStateEnter", SendMessageOptions.DontRequireReceiver);
	}

	public void StateUpdate(UIInput uiInput)
	{
		if (Disabled)
			return;
		
		// Unscaled time keeps the window running while timeScale is 0. For example, period 0.3
		// entered at 10.0 gives neutral input until 10.3.
		if (_stateEnter + InputDisablePeriode > Time.unscaledTime)
			uiInput = Game.Current.NeutralInput;

		// The clicked index returned by the collection is discarded here.
		Elements.StateUpdate(uiInput);
	}

	public void StateExit(EGameState previouseState, EGameState currentState)
	{
		SendMessage("OnStateExit", SendMessageOptions.DontRequireReceiver);
	}

	public void StateChange(EGameState previouseState, EGameState currentState)
	{
	}
}
