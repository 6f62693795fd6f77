/*
 * A settings screen for mouse sensitivity, dashing in aim direction and resetting key remaps,
 * active in Controls and IngameControls. StateEnter loads UserSettings into the widgets, the
 * change callbacks write values back, and StateExit writes the settings file. The remap buttons
 * open the menu or in-game remap state, depending on which state is current.
 */
using System;
using UnityEngine;

public class ControlSettings : MonoBehaviour, IState
{
	public UISlider MouseSensitivity;
	public UIToggle DashInAimDirection;
	public UIButton ResetRemappingButton;

	public Int32 Priority
	{
		get { return 50; }
	}

	public Boolean IsActiveDuringState(EGameState state, Boolean isAllreadyActive)
	{
		return state == EGameState.Controls || state == EGameState.IngameControls;
	}

	public void UpdateVisuals()
	{
		// The slider works in whole percent: a sensitivity of 0.75 shows as 75, and
		// OnMouseSensitivityChanged maps 75 back to 0.75. The reset button is inactive while the
		// maps match the defaults.
		MouseSensitivity.Value    = Mathf.RoundToInt(UserSettings.MouseSensitivity * 100.0f);
		DashInAimDirection.Value  = UserSettings.DashInAimDirection;
		ResetRemappingButton.Inactive = ButtonRemap.AreCurrentMapsDefault();
	}

	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		UpdateVisuals();
		gameObject.SetActive(true);
	}

	public void StateExit(EGameState previouseState, EGameState currentState)
	{
		UserSettings.WriteInitFile();
		gameObject.SetActive(false);
	}

	public void OnMouseSensitivityChanged(Int32 sensitivity)
	{
		UserSettings.MouseSensitivity = sensitivity / 100.0f; 
	}

	public void OnDashInAimDirectionChanged(Boolean newValue)
	{
		UserSettings.DashInAimDirection = newValue;
	}

	public void OpenControlRemapping()
	{
		// Looks at the pause state when the pause overlay is up, and otherwise at the main state.
		// Only the plain Controls state opens the menu remap; any other state opens the in-game
		// variant.
		if ((Game.Current.PauseOverlayActive ? Game.Current.PauseState : Game.Current.MainState).State == EGameState.Controls)
			Game.ChangeGameState(EGameState.ButtonRemap);
		else
			Game.ChangeGameState(EGameState.IngameButtonRemap);
	}

	public void OpenControllerControlRemapping()
	{
		if ((Game.Current.PauseOverlayActive ? Game.Current.PauseState : Game.Current.MainState).State == EGameState.Controls)
			Game.ChangeGameState(EGameState.ControllerButtonRemap);
		else
			Game.ChangeGameState(EGameState.IngameControllerButtonRemap);
	}

	/// <summary>
	/// Loads the default keyboard and mouse maps for KeyboardPlayer, saves them, then refreshes the
	/// reset button's inactive state.
	/// </summary>
	public void ResetControlRemapping()
	{
		ButtonRemap.KeyboardPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
		ButtonRemap.KeyboardPlayer.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Mouse);
		Rewired.ReInput.userDataStore.Save();
		ResetRemappingButton.Inactive = ButtonRemap.AreCurrentMapsDefault();
	}

	public void Init()
	{
	}

	public void StateUpdate(UIInput uiInput)
	{

	}

	public void StateChange(EGameState previouseState, EGameState currentState)
	{

	}
}
