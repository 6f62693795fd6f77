/*
 * Shows localized network messages on one shared canvas. Timed event messages carry an error term
 * and code; status messages stay up until hidden by id. Each show increments _id, so a stale hide
 * request cannot close a newer message.
 */
using I2.Loc;
using UnityEngine;

public class NetworkMessages: MonoBehaviour, IState {
    public int Priority => 50;
    public float EventShowDuration;
    public GameObject Canvas;
    public Localize Text;
    public AnimateDots DotsAnimation;
    
    private float _endTime;
    private int _id = 0;

    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) {
        return !Game.IsPauseState(state);
    }

    public void StateUpdate(UIInput uiInput) {
        // Status messages set _endTime to float.MaxValue, so only timed event messages close here.
        if (_endTime < Time.time) {
            Canvas.SetActive(false);
        }
    }

    public void ShowEventMessage(INetworkAction action) {
        ShowEventMessage(action.ErrorMessageTerm, action.ErrorCode);
    }

    /// <summary>
    /// A null or empty term shows nothing. A non-empty errorCode is appended on a new line as the
    /// Menu/Error translation, with the callback returning errorCode.
    /// </summary>
    public void ShowEventMessage(string term, string errorCode = null) {
        if (!string.IsNullOrEmpty(term)) {
            Text.TermSuffix = string.IsNullOrEmpty(errorCode) ? "" : ("\r\n" + LocalizationManager.GetTranslation("Menu/Error", s => errorCode, true, 0, true, false, null));
            Text.Term    = term;
            DotsAnimation.enabled = false;
            Canvas.SetActive(true);
            _endTime = Time.time + EventShowDuration;
            _id++;
        }
    }

    /// <summary>
    /// Returns the id to pass to HideStatusMessage; any later show, event or status, makes that id
    /// stale.
    /// </summary>
    public int ShowStatusMessage(string term, string postFix, bool animateDots = true) {
        Text.TermSuffix               = postFix;
        Text.Term                     = term;
        DotsAnimation.enabled         = animateDots;
        Canvas.SetActive(true);
        _endTime = float.MaxValue;
        _id++;
        return _id;
    }

    public void HideStatusMessage(int id) {
        if (_id == id) {
            Canvas.SetActive(false);
        }
    }

    public void Init() { }

    public void StateEnter(EGameState previousState, EGameState currentState) { }

    public void StateChange(EGameState previouseState, EGameState currentState) { }

    public void StateExit(EGameState previouseState, EGameState currentState) { }
}
