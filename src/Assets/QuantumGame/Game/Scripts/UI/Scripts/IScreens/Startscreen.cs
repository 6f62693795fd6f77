/*
 * Shows the start screen while the game is in the StartScreen state and the bootstrap scene is not
 * active. On any button press it moves the main game state to the main menu. Enter and exit only
 * toggle this object's active flag, and Init and StateChange do nothing.
 */
using PC.UI;
using Steamworks;
using I2.Loc;
using UnityEngine;

public class Startscreen : MonoBehaviour, IState
{
    public GameObject Characters;
    public GameObject Logo;

    public int Priority => 50;

    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
    {
        return state == EGameState.StartScreen && !LoadMainScene.BootstrapSceneActive;
    }

    public void StateEnter(EGameState previousState, EGameState currentState)
    {
        gameObject.SetActive(true);
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
        gameObject.SetActive(false);
    }

    public void StateUpdate(UIInput uiInput)
    {
        if (uiInput.AnyButton)
        {
            // DisplaySwitchControllerAssignment is shown only when exhibition mode is off, before
            // the move to the main menu.
            if (!UserSettings.ExhibitionMode)
            {
                DisplaySwitchControllerAssignment.Show();
            }
            Game.ChangeMainGameState(EGameState.MainMenu);
        }
    }

    public void Init()
    {
    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {
    }
}
