/*
 * Runs the resume screen shown in the PauseResume state. Entering it plays an open or idle
 * animation, remembers the previous state and calls UpdateUIAndState. That method sets the title
 * terms, triggers Close and starts the fight countdown, whose callback returns the main state to
 * Play. While no countdown is playing, abort goes back toward the pause menu.
 */
using I2.Loc;
using UnityEngine;

public class PauseResume : MonoBehaviour, IState
{
    private enum PlayerState
    {
        Ready,
        NotReady,
        Disconnected
    }
    
    public PlayerResume[] PlayerUIs;

    public Localize Title;
    public Localize Instruction;
    
    public Animator Animation;

    /// <summary>
    /// Used to decide how abort navigates back.
    /// </summary>
    private EGameState _previousState;
    private PlayerState[] PlayerStates = new PlayerState[5];

    public int Priority => 50;
    
    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
    {
        return state == EGameState.PauseResume;
    }

    public void StateEnter(EGameState previousState, EGameState currentState)
    {
        gameObject.SetActive(true);
        // The Open animation plays only when coming straight from play; other entries start idle.
        Animation.SetTrigger(previousState == EGameState.Play ? "Open" : "Idle");
        _previousState = previousState;
        UpdateUIAndState(true);
    }

    public void StateUpdate(UIInput uiInput)
    {
        // Input is ignored while the countdown plays, so the countdown is not restarted or
        // aborted.
        if (!Game.Current.References.Play.Level.World.UI.StartCountdown.IsPlayingCountdown())
        {
            if (uiInput.AbortDown)
            {
                Game.PlaySound(Game.Assets.AudioSettings.MenuBack);
                
                // Coming from the pause menu, abort pops the pause navigation. Otherwise the pause
                // menu is entered, flagged as backward navigation.
                if (_previousState == EGameState.PauseMenu)
                {
                    Game.Current.NavigateBack(Game.Current.PauseState);
                }
                else
                {
                    Game.Current.IsNavigatingBack = true;
                    Game.ChangeGameState(EGameState.PauseMenu);
                    Game.Current.IsNavigatingBack = false;
                }
            }
            else
            {
                UpdateUIAndState(false);
            }
        }
    }

    private void UpdateUIAndState(bool forceUpdate)
    {
        var hasReconnectableControllers = false;
        var allPlayersReady = 1;
        
        Title.Term = hasReconnectableControllers ? "Menu/Reconnect" : "Menu/Resume";
        Instruction.Term = hasReconnectableControllers ? "Menu/ReconnectDescription" : "Menu/PressToGetReady";
        
        // With allPlayersReady non-zero, the screen closes and the fight countdown starts.
        if (allPlayersReady != 0)
        {
            Animation.SetTrigger("Close");
            Game.PlaySound(Game.Assets.AudioSettings.PauseMenuClose);
            Game.Current.References.Play.Level.World.UI.StartCountdown.PlayFightCountdown(OnCountdownFinished);
        }
    }

    /// <summary>
    /// Called by the countdown when it ends, returning the main state to play.
    /// </summary>
    public void OnCountdownFinished()
    {
        Game.ChangeMainGameState(EGameState.Play);
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
        gameObject.SetActive(false);
    }

    public void Init()
    {
    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {
    }
}
