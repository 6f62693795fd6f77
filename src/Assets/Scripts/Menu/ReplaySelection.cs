/*
 * Shows the newest replays as buttons, with a back button at the end, and starts playback of the
 * chosen one. StateEnter creates one button per replay up to MAX_REPLAY_DISPLAY_COUNT, filling in
 * level preview, duration and local creation time. It wraps them in a collection that handles
 * controller navigation. StateExit hides the canvas and destroys the created buttons, so each
 * entry rebuilds the list.
 */
using System;
using I2.Loc;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReplaySelection : MonoBehaviour, IState {
  [NonSerialized]
  public UIElementCollection ButtonCollection;
  public Canvas Canvas;
  public UIButton BackButton;
  public Transform Root;
  public ReplaySelectionButton SelectionButtonPrefab;
  public int MAX_REPLAY_DISPLAY_COUNT = 6;

  public int Priority => 50;

  public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return state == EGameState.ReplaySelection; }

  public void StateEnter(EGameState previousState, EGameState currentState) {
    Canvas.gameObject.SetActive(true);
    var replays = Game.Current.References.Replay.Replays;
    // Only the first entries of the replay list are shown. That list is ordered newest first, so
    // these are the most recent replays.
    var replayCount = Mathf.Min(replays.Count, MAX_REPLAY_DISPLAY_COUNT);
    // One extra slot holds the back button after the replay buttons.
    var set = new UIButton[replayCount + 1];
    for (var k = 0; k < replayCount; k++) {
      var replay = replays[k];
      var durationSrting = MathUtil.MinutesSecondsFormat(replay.Header.Duration);
      var button = Instantiate(SelectionButtonPrefab, Root);
      button.Image.texture = Game.Assets.LevelSettings.Levels[replay.Header.LevelIndex].PreviewImage;
      button.Duration.text = durationSrting;
      button.DurationBackground.text = durationSrting;
      // The header time is read as UTC ticks and shown in local time. A value of 0 or less skips
      // the date and leaves the prefab's text as it is.
      if (replay.Header.CreationTime > 0) {
        var t = new DateTime(replay.Header.CreationTime, DateTimeKind.Utc).ToLocalTime();
        button.Date.text = string.Format("{0} / {1}", t.ToString("HH:mm"), t.ToString("d MMMM", LocalizationManager.CurrentCulture));
      }
      set[k] = button.Button;
    }

    set[replayCount] = BackButton;
    ButtonCollection = new UIElementCollection(set, EForeActiveElement.ControllerOnly);
  }

  public void StateUpdate(UIInput uiInput) {
    var index = ButtonCollection.StateUpdate(uiInput);
    // A button's index in the collection equals its replay's index in the list, because the
    // buttons were added in list order. The back button is excluded here, so it never selects a
    // replay.
    if (index >= 0 && ButtonCollection.Elements[index] != BackButton) {
      Game.Current.References.Replay.SelectedReplay = index;
      Game.ChangeGameState(EGameState.Replay);
    }
  }

  public void StateExit(EGameState previouseState, EGameState currentState) {
    Canvas.gameObject.SetActive(false);
    TransformUtil.DestroyAllChildren(Root);
  }

  public void Init() { }
  public void StateChange(EGameState previouseState, EGameState currentState) { }
}
