/*
 * Runs a recorded match as the Replay game state. Entering the state reads the replay file at
 * ReplayFilePath, deserializes it, switches its round settings to replay-file mode and builds a
 * Level from it. Each state update advances that Level by ReplaySpeed, or by 0 while paused. The
 * jump methods instead step the session directly until its verified frame reaches a target.
 * Leaving the state destroys the Level, and OnGUI draws the predicted frame number while a game
 * exists.
 */
using System;
using System.IO;
using MSLib.Linq;
using Newtonsoft.Json;
using Quantum;
using Quantum.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using JsonSerializer = Quantum.JsonSerializer;

public class QuantumReplayState : MonoBehaviour, IState
{
    public int Priority => 50;

    [FormerlySerializedAs("ReplayFile")] public string ReplayFilePath;

    /// <summary>
    /// Inspector slider limits the multiplier to 0–25; ResetSpeed sets it back to 1.
    /// </summary>
    [Range(0, 25)] public float ReplaySpeed;

    public bool IsPaused;

    public Level Level;

    public int TargetFrame;

    #region Input

    public void ResetSpeed()
    {
        ReplaySpeed = 1;
    }

    public void JumpToFrame()
    {
        InternalJumpToFrame(TargetFrame);
    }

    public void InternalJumpToFrame(int targetFrame)
    {
        if (Level?.World != null)
        {
            // Only moves forward: a target at or below the current verified frame does nothing.
            // The replay-finished check ends the loop when the target lies past the end of the
            // recording.
            while (Level.World.Session.FrameVerified.Number < targetFrame &&
                   !Level.World.Session.IsReplayFinished)
            {
                // Each call advances by 90% of one tick, for example 0.015 s at 60 updates per
                // second; the loop repeats until the condition above fails.
                Level.World.Session.Update(0.9f / Level.World.Session.SessionConfig.UpdateFPS);
            }
        }
    }

    /// <summary>
    /// Yields 0 when there is no level, world, session or verified frame.
    /// </summary>
    public int CurrentFrame() => Level?.World?.Session?.FrameVerified?.Number ?? 0;

    public void NextFrame()
    {
        InternalJumpToFrame(CurrentFrame() + 1);
    }

    public void Pause()
    {
        IsPaused = true;
    }

    public void Resume()
    {
        IsPaused = false;
    }

    #endregion

    #region StateMachine

    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
    {
        return state == EGameState.Replay;
    }

    public void StateEnter(EGameState previousState, EGameState currentState)
    {
        var db = new JsonReplaySerializer();
        var replayFileContent = File.ReadAllText(ReplayFilePath);
        var replayFile = db.LoadFrom<ReplayFile>(replayFileContent);

        var RoundSettings = replayFile.RuntimeConfig.RoundSettings;
        // Must be set before CreateLevel, which receives these settings.
        RoundSettings.LevelMode = Quantum.Retimed.Assets.LevelMode.ReplayFile;

        Level = Level.CreateLevel(RoundSettings, Game.Current.References.Camera, replayFile);

    }

    public void StateUpdate(UIInput uiInput)
    {
        Level?.Update(uiInput,IsPaused? 0f:ReplaySpeed);
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
        if (Level != null)
        {
            // Clearing the field makes StateUpdate, the jump methods and OnGUI no-ops until the
            // next StateEnter.
            Level.Destroy();
            Level = null;
        }
    }

    private void OnGUI()
    {
        if (Level?.World?.QuantumGame?.Frames?.Predicted != null)
        {
            // The label is drawn twice: black offset by 2 pixels, then white on top, which gives a
            // drop shadow.
            GUI.color = Color.black;
            GUI.Label(new Rect(22, 22, 400, 20), Level?.World?.QuantumGame?.Frames?.Predicted.Number.ToString());
            GUI.color = Color.white;
            GUI.Label(new Rect(20, 20, 400, 20), Level?.World?.QuantumGame?.Frames?.Predicted.Number.ToString());
        }
    }

    public void Init()
    {

    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {

    }
    #endregion
}
