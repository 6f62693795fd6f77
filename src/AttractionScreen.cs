/*
 * Idle screen that is active only in the AttractionScreen state while exhibition mode is on. Any
 * UI input switches the game to the main menu, and entering the state unloads unused assets before
 * the screen is shown.
 */
using UnityEngine;
using Rewired;

public class AttractionScreen : MonoBehaviour, IState
{
	public int Priority { get { return 50; } }

	public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
	{
		return state == EGameState.AttractionScreen && UserSettings.ExhibitionMode;
	}
	public void StateUpdate(UIInput uiInput)
	{
		if (uiInput.AnyInput)
		{
			Game.ChangeMainGameState(EGameState.MainMenu);
		}
	}
	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		Resources.UnloadUnusedAssets();
		this.gameObject.SetActive(true);
	}
	public void StateExit(EGameState previouseState, EGameState currentState)
	{
		this.gameObject.SetActive(false);
	}
	public void Init()
	{
		
	}
	public void StateChange(EGameState previouseState, EGameState currentState)
	{

	}
}
