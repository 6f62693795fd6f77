/*
 * Resets the game to the start screen after a period without input, and fades the music while the
 * start screen is shown. StateUpdate hides the reset message on any input. Once LastInput passes
 * MaxInactiveDurationToReset, it either resets at once or shows a ten-step countdown first.
 * StateChange, also called from StateEnter, schedules a music fade when the start screen is
 * entered and restores the volume when it is left. StateUpdate carries out the scheduled fade.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AutoReset : MonoBehaviour, IState
{
    /// <summary>
    /// float.MaxValue means no fade is pending; StateChange sets a real time and StateUpdate clears
    /// it after the fade starts, so each scheduled fade fires once.
    /// </summary>
    private float _musicFadeOutStart = float.MaxValue;
    public float MaxInactiveDurationToReset;
    public GameObject ResetMessage;
    public TextMeshProUGUI Countdown;
        
    public bool FadeOutMusic;
    public float MusicFadeOutDelay;
        
    public int Priority => 50;

    /// <summary>
    /// Runs in every state that Game.IsPauseState rejects.
    /// </summary>
    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) => !Game.IsPauseState(state);

    public void Init()
    {
    }

    public void StateUpdate(UIInput uiInput)
    {
        if (uiInput.AnyInput)
        {
            ResetMessage.SetActive(false);
        }

        if (Game.Current.State != EGameState.StartScreen && uiInput.LastInput > MaxInactiveDurationToReset)
        {
            // An event message resets as soon as the threshold is passed. Other states get a
            // ten-unit grace period first.
            if (Game.Current.State == EGameState.EventMessage || uiInput.LastInput > MaxInactiveDurationToReset + 10)
            {
                Game.ChangeMainGameState(EGameState.StartScreen);
                ResetMessage.SetActive(false);                
            }
            else
            {
                ResetMessage.SetActive(true);
                // Counts down from the threshold, e.g. threshold 60 and LastInput 63.2 give
                // CeilToInt(10 - 3.2) = 7, shown as "Resetting 7".
                Countdown.text = "Resetting " + Mathf.CeilToInt(10f - (uiInput.LastInput - MaxInactiveDurationToReset)).ToString();
            }
        }

        if (FadeOutMusic && _musicFadeOutStart < Time.time)
        {
            // Tweens the global listener volume to 0 over 1 second.
            DOTween.To(x => AudioListener.volume = x, AudioListener.volume, 0,1);
            _musicFadeOutStart = float.MaxValue;
        }
    }

    public void StateEnter(EGameState previousState, EGameState currentState)
    {
        StateChange(previousState, currentState);
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {
        if(!FadeOutMusic)
            return;
            
        // Entering the start screen only schedules the fade, MusicFadeOutDelay after now. Leaving
        // it tweens the volume back to 1 and cancels any pending fade.
        if (currentState == EGameState.StartScreen)
        {
            _musicFadeOutStart = Time.time + MusicFadeOutDelay;
        }
        else if (previouseState == EGameState.StartScreen)
        {
            DOTween.To(x => AudioListener.volume = x , AudioListener.volume, 1,1);            
            _musicFadeOutStart = float.MaxValue;
        }
    }
}
