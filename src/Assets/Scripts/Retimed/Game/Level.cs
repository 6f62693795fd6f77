/*
 * Owns one loaded level. CreateLevel loads its scene additively; the Quantum world is built only
 * once the scene is loaded and a LevelReferences component is found, so Update keeps retrying
 * until then. Each Update advances the world, keeps the replay reader in step, and applies any
 * game state change the simulation reported, with replays excluded. Reload rebuilds the world from
 * the same settings and replay, which TrySettingReplayFrame uses to seek backwards; Destroy tears
 * the world down and unloads the scene.
 */
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class Level
{
    public RoundSettings Settings;
    public Camera Camera;
    public ReplayFile ReplayFile;
    public LevelInfo Info;
    public LevelReferences References;
    public QuantumWorld World;

    private EGameState _nextState;

    public static Level CreateLevel(RoundSettings settings, Camera camera, ReplayFile replayFile = null)
    {
        Level level = new Level
        {
            Settings = settings,
            Camera = camera,
            ReplayFile = replayFile,
            Info = Game.Assets.LevelSettings.Levels[settings.LevelIndex]
        };

        // An additive LoadScene usually isn't finished at this point, so the world is often
        // created in a later Update.
        SceneManager.LoadScene(level.Info.LevelName, LoadSceneMode.Additive);
        level.TryCreateWorld();
        return level;
    }

    private bool TryCreateWorld()
    {
        if (World != null)
        {
            return true;
        }

        // References survive Reload, so only the first creation searches the scene; Destroy clears
        // them.
        if (References == null)
        {
            Scene scene = SceneManager.GetSceneByName(Info.LevelName);
            if (!scene.isLoaded)
            {
                return false;
            }

            foreach (GameObject root in scene.GetRootGameObjects())
            {
                // Inactive objects are included, and the first root holding a LevelReferences
                // wins.
                References = root.GetComponentInChildren<LevelReferences>(true);
                if (References != null)
                {
                    break;
                }
            }

            if (References == null)
            {
                return false;
            }
        }

        CreateWorld();
        return true;
    }

    private void CreateWorld()
    {
        IngameUI ui = Game.Assets.IngameUI != null ? Object.Instantiate(Game.Assets.IngameUI) : null;
        MapLink map = new MapLink { Guid = Info.GUID };
        World = new QuantumWorld(Settings, References, map, Camera, ui, ReplayFile);
        Game.Current.ActiveWorld = World;
        // Reset so that no state change from an earlier world is applied to this one.
        _nextState = EGameState.None;
        // Subscribed once per world and removed again in DestroyWorld.
        EventOnGameStateChange.OnRaisedFromGame += OnGameStateChange;
    }

    private void OnGameStateChange(EventOnGameStateChange gameStateChange, IDeterministicGame game)
    {
        // Replays never drive main game state changes.
        if (World != null && World.QuantumGame == game && Settings.LevelMode != LevelMode.ReplayFile)
        {
            _nextState = gameStateChange.NewState;
        }
    }

    private void DestroyWorld()
    {
        if (World == null)
        {
            return;
        }

        EventOnGameStateChange.OnRaisedFromGame -= OnGameStateChange;
        // When the main state is LevelSelection and this world is still active, the world is only
        // dropped here, not destroyed, and ActiveWorld keeps pointing to it.
        if (Game.Current.MainState.State == EGameState.LevelSelection && Game.Current.ActiveWorld == World)
        {
            World = null;
            return;
        }

        World.Destroy();
        if (Game.Current.ActiveWorld == World)
        {
            Game.Current.ActiveWorld = null;
        }

        World = null;
    }

    public void Update(UIInput input, float speed = 1)
    {
        if (TryCreateWorld())
        {
            World.Update(speed);
            KeepReplayReaderInStep();
            if (_nextState != EGameState.None)
            {
                Game.ChangeMainGameState(_nextState);
            }
        }
    }

    public void Reload()
    {
        DestroyWorld();
        TryCreateWorld();
    }

    public void Destroy()
    {
        DestroyWorld();
        References = null;
        SceneManager.UnloadSceneAsync(Info.LevelName);
    }

    public bool TrySettingNewReplayPosition(float position)
    {
        if (World?.Session == null || ReplayFile?.InputHistory == null || ReplayFile.InputHistory.Length == 0)
        {
            return false;
        }

        // position is a fraction of the last recorded tick: 0.5 with a last tick of 600 seeks to
        // frame 300.
        return TrySettingReplayFrame(Mathf.FloorToInt(position * ReplayFile.InputHistory[ReplayFile.InputHistory.Length - 1].Tick));
    }

    public bool TrySettingReplayFrame(int frame)
    {
        if (World?.Session == null || frame < 0)
        {
            return false;
        }

        // Frames before the verified one can't be reached by stepping forward, so the world is
        // rebuilt first and its paused state restored.
        if (World.Session.FrameVerified != null && frame < World.Session.FrameVerified.Number)
        {
            bool paused = World.Paused;
            Reload();
            if (paused)
            {
                World.Pause();
            }
        }

        // Steps one tick (1 / UpdateFPS seconds) at a time until the verified frame reaches the
        // target or the replay ends, so a target past the end stops at the last frame.
        while ((World.Session.FrameVerified == null || World.Session.FrameVerified.Number < frame) && !World.Session.IsReplayFinished)
        {
            World.Session.Update(1f / World.Session.SessionConfig.UpdateFPS);
        }

        KeepReplayReaderInStep();
        return true;
    }

    /// <summary>
    /// Syncs the reader only when the replay state is showing this level.
    /// </summary>
    private void KeepReplayReaderInStep()
    {
        ReplayState replay = Game.Current.References.Replay;
        if (replay != null && replay.Level == this && replay.ReplayReader != null && World?.Session?.FrameVerified != null)
        {
            replay.ReplayReader.FrameIndex = World.Session.FrameVerified.Number;
        }
    }
}
