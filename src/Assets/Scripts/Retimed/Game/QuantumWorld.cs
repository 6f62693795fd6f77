/*
 * Builds one deterministic match session and bridges it to the Unity scene: the constructor fills
 * the round settings, picks session and runtime configs for live, local or replay play, joins the
 * local players and registers pooled scene decorations as local entities. Each Update feeds the
 * session, which calls back into PollInput for every local player and into OnUpdateView to push
 * the predicted frame onto views, camera and UI. Simulation events and entity create/destroy
 * notifications are handled here too, and they only act when they come from the game this instance
 * owns. All subscriptions made in the constructor are removed again in Destroy, which must run
 * before the instance is dropped. Pause state and CurrentTime share TimeOffset and PauseStart.
 */
using System;
using System.Collections.Generic;
using MS.ECS;


using DG.Tweening;
using I2.Loc;
using Photon.Deterministic;
using Quantum;
using Quantum.Core;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using Quantum.Retimed.Systems;
using Quantum.Retimed.Util;
using Rewired;
using UnityEngine;
using Object = UnityEngine.Object;
using Player = Quantum.Player;
using Entity = Quantum.Entity;

// ReSharper disable once CheckNamespace

public class QuantumWorld
{
    /// <summary>
    /// Per player slot, the Time.time after which the random-input generator in PollInput rolls a
    /// new input; before that moment the previous random input is repeated.
    /// </summary>
    public float[] NextRandomInput = new float[5];
    /// <summary>
    /// Per player slot, the random input last generated, which PollInput returns unchanged until
    /// NextRandomInput for that slot has passed.
    /// </summary>
    public UsableInput[] LastRandomInput = new UsableInput[5];
    /// <summary>
    /// Last known disconnected state per player EntityIndex, kept between Update calls so
    /// ControllerDisconnected can report only the change from connected to disconnected.
    /// </summary>
    public bool[] DisconnectedPlayers = new bool[5];

    /// <summary>
    /// Static handle to the most recently constructed game, set at the end of the constructor and
    /// never cleared by Destroy.
    /// </summary>
    public static QuantumGame DebugableGame;

    /// <summary>
    /// Raised at the end of OnGameStart for every game that reports a start, not only the one owned
    /// here.
    /// </summary>
    public static event Action<QuantumGame> OnGameStartCallback;
    /// <summary>
    /// Raised only when the owned game changes the modifier, after Game.Current.CurrentModifier has
    /// been updated.
    /// </summary>
    public static event Action<QuantumGame> OnModifierChangedCallback;

    /// <summary>
    /// Local match clock: Unity time shifted by TimeOffset, so it can start at zero and can be held
    /// still across pauses.
    /// </summary>
    public float CurrentTime
    {
        get { return Time.time + TimeOffset; }
        // Setting chooses TimeOffset so the getter returns the given value at this instant: with
        // Time.time 10 and value 3, TimeOffset becomes -7, and one second later the getter yields
        // 4.
        set
        {
            PauseStart = Time.time;
            TimeOffset = value - Time.time;
        }
    }

    /// <summary>
    /// Time on the match clock since LastFrame; with CurrentTime 12.5 and LastFrame 12.0 this is
    /// 0.5.
    /// </summary>
    public float DeltaTime => CurrentTime - LastFrame;

    public RoundSettings Settings;

    public DeterministicSession Session;
    public QuantumGame QuantumGame;
    public QuantumGameCallbacks Callbacks;

    /// <summary>
    /// View-side state mirrored per simulation entity (instances, pooled objects, UI); its
    /// create/destroy notifications drive OnEntityCreated and OnEntityDestroyed.
    /// </summary>
    public LocalComponents LocalComponents = new LocalComponents();
    /// <summary>
    /// Purely local entities for scene decoration (grass, slow-motion materials and animations),
    /// keyed by ids from GetLocalID and never seen by the simulation.
    /// </summary>
    public EntityCollection Entities = new EntityCollection();

    /// <summary>
    /// Next id GetLocalID hands out; starts at zero and only grows.
    /// </summary>
    public int NextLocalID;

    public LevelReferences References;

    public Camera MainCamera;
    /// <summary>
    /// Camera placement captured before the match moves the camera, restored by Destroy.
    /// </summary>
    public CameraPosition PreviouseCameraPosition;
    /// <summary>
    /// Camera state simulated on the view side in Stage mode; a struct field, which is why
    /// OnUpdateView pins it with fixed before passing a pointer.
    /// </summary>
    public CameraMovement CameraMovement;
    /// <summary>
    /// Extra camera displacement animated by the death screenshake tween and added whenever the
    /// camera position is applied.
    /// </summary>
    public Vector3 ShakeOffset;

    public IngameUI UI;

    /// <summary>
    /// Guards Pause and UnPause so each only acts once per transition.
    /// </summary>
    public bool Paused;
    public float LastFrame;
    /// <summary>
    /// Added to Time.time to form CurrentTime; set to -Time.time at construction and reduced by the
    /// paused span in UnPause.
    /// </summary>
    public float TimeOffset;
    /// <summary>
    /// Time.time when the last pause began (or when CurrentTime was last set), used by UnPause to
    /// measure how long time was held.
    /// </summary>
    public float PauseStart;

    /// <summary>
    /// Number of extra frames of player snapshots kept in PlayerData beyond the newest one.
    /// </summary>
    public const int FRAME_DELAY = 5;

    /// <summary>
    /// Ring buffer of player snapshots: one row per slot of FRAME_DELAY + 1 frames, one column per
    /// player, written by OnFrameCalculated and read by PlayerSystem.UpdatePlayers.
    /// </summary>
    public Player[,] PlayerData = new Player[FRAME_DELAY + 1, 5];

    /// <summary>
    /// Set once the two team score displays have been created, so later spawns in team mode only
    /// add heads to them.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// The passed settings object is modified in place before it is stored and serialized into the
    /// runtime config, so callers see these overrides too.
    /// </summary>
    public QuantumWorld(RoundSettings settings, LevelReferences references, MapLink map, Camera mainCamera,
        IngameUI ui = null, ReplayFile replayFile = null)
    {
        settings.Editor = Application.isEditor;
        settings.FollowFirstPlayer = UserSettings.FollowFirstPlayer;
        settings.Modifiers = Game.Current.CurrentModifier;
        settings.CurrentSeason = SeasonSettings.CurrentSeason;
        // The round timer is switched on exactly when tournament rules are on, and its length is
        // then forced to the fixed value set just below.
        settings.RoundTimer = settings.TournamentRules;

        Debug.Log($"level mode: {settings.LevelMode}");

        settings.RoundTimerLength = 420;
        settings.IsDemo = false;
        settings.LevelUnlockStatus = SaveData.UnlockStatus;
        settings.ShowUI = ui != null;
        Settings = settings;

        MainCamera = mainCamera;
        PreviouseCameraPosition = CameraSystem.GetCameraPosition(mainCamera);

        // For networked stages the camera starts at the level's default position, which also seeds
        // the locally simulated CameraMovement used by OnUpdateView.
        if (settings.LevelMode == LevelMode.Stage)
        {
            LevelData level = map.Instance.UserAsset.Instance as LevelData;
            CameraMovement.Reset();
            CameraMovement.DefaultPosition.CameraPosition = level.DefaultPosition;
            CameraMovement.CurrentPosition.CameraPosition = level.DefaultPosition;
            CameraSystem.ApplyCameraPosition(CameraMovement, MainCamera, ShakeOffset);
        }


        References = references;


        InputProvider replayProvider = null;
        // Takes the first SimulationConfig asset found; its physics layers are initialised below
        // and its Guid is linked into the runtime config.
        SimulationConfig simulationSettings = DB.FindAllAssets<SimulationConfig>()[0];
        DeterministicSessionConfig sessionConfig;
        RuntimeConfig runtimeConfig;
        ChecksumFile checkSumFile = null;

        // A replay takes its player count, session config and runtime config from the file and
        // plays its recorded input through the provider instead of polling devices.
        if (settings.LevelMode == LevelMode.ReplayFile)
        {
            replayProvider = new InputProvider(replayFile.DeterministicConfig.PlayerCount);
            replayProvider.ImportFromList(replayFile.InputHistory);
            sessionConfig = replayFile.DeterministicConfig;
            runtimeConfig = replayFile.RuntimeConfig;
        }
        else
        {
            sessionConfig = DeterministicSessionConfigAsset.Instance.Config;
            // Five player slots, matching the five-entry per-player arrays on this class.
            sessionConfig.PlayerCount = 5;
            // Stages and the macOS editor simulate at 60 updates per second; every other live mode
            // uses 120.
            sessionConfig.UpdateFPS = (Application.platform == RuntimePlatform.OSXEditor ||
                                       settings.LevelMode == LevelMode.Stage)
                ? 60
                : 120;

            // A fresh random seed per live match; replays reuse the seed stored in their runtime
            // config, which keeps them identical to the recorded game.
            runtimeConfig = new RuntimeConfig
            {
                RoundSettings = settings,
                Seed = UnityEngine.Random.Range(Int32.MinValue, Int32.MaxValue),
                Map = map,
                SimulationConfig =
                    new SimulationConfigLink {Guid = simulationSettings.Guid},
                RecordingFlags = RecordingFlags.Input,
            };

            Debug.Log($"seed {runtimeConfig.Seed}");
        }

        // Layers must be set up from the simulation config before the session is created and
        // starts simulating.
        Layers.Init(simulationSettings.Physics.Layers, simulationSettings.Physics.LayerMatrix);

        // A networked stage cannot start without a Photon connection and room; throwing here
        // happens before any callbacks or events are subscribed, so nothing is left registered.
        if (settings.LevelMode == LevelMode.Stage)
        {
            if (!PhotonNetwork.connected)
            {
                throw new Exception("Not connected to photon");
            }

            if (!PhotonNetwork.inRoom)
            {
                throw new Exception("Can't start networked game when not in a room");
            }
        }

        // Callback object shared with the game; the debug-draw helper is attached to it so it
        // lives and is disposed with it.
        Callbacks = new QuantumGameCallbacks();
        Callbacks.AddDisposableObject(new QuantumGameCallback_DebugDraw(Callbacks));

        // Every subscription below has a matching removal in Destroy; the simulation event
        // handlers are static, so skipping Destroy would keep this instance alive and reacting.
        Game.DebugOnDrawGizmos += OnDrawGizmos;

        Callbacks.OnPollInput += PollInput;
        Callbacks.OnUpdateView += OnUpdateView;
        Callbacks.OnGameStart += OnGameStart;
        LocalComponents.OnCreate += OnEntityCreated;
        LocalComponents.OnDestroy += OnEntityDestroyed;

        // Simulation events are raised for any game; each handler compares the game argument with
        // QuantumGame and ignores others.
        EventOnPlayerDied.OnRaisedFromGame += OnPlayerDied;
        EventShowIngameMessage.OnRaisedFromGame += OnShowIngameMessage;
        EventOnPlayerSpawned.OnRaisedFromGame += OnPlayerSpawned;
        EventPause.OnRaisedFromGame += OnPause;
        EventOnFrameCalculated.OnRaisedFromGame += OnFrameCalculated;
        EventIncreaseStat.OnRaisedFromGame += OnIncreaseStat;
        EventSetAchievement.OnRaisedFromGame += OnSetAchievement;
        EventOnNewChatEntry.OnRaisedFromGame += OnNewChatEntry;
        EventOnModifierChanged.OnRaisedFromGame += OnModifierChanged;


        QuantumGame = new QuantumGame(Callbacks);

        if (checkSumFile != null)
        {
            QuantumGame.StartVerifyingChecksums(checkSumFile);
        }

        // Only networked stages get a network communicator that leaves the room on quit; local and
        // replay sessions run without one.
        QuantumNetworkCommunicator communicator = settings.LevelMode != LevelMode.Stage
            ? null
            : new QuantumNetworkCommunicator((LoadBalancingPeer) PhotonNetwork.networkingPeer,
                QuantumNetworkCommunicator.QuitBehaviour.LeaveRoom);

        // The runtime config is serialized to bytes for the session, so later changes to
        // runtimeConfig or settings here do not reach the simulation.
        Session = new DeterministicSession(settings.LevelMode, RuntimeConfig.ToByteArray(runtimeConfig), sessionConfig,
            QuantumGame, communicator, replayProvider, QuantumGame);

        // How many local players join this session, chosen by mode.
        int localPlayers;
        if (settings.CharacterSelection)
        {
            if (settings.LevelMode == LevelMode.Stage)
            {
                PrivateLobby privateLobby = Game.Current.References.PrivateLobby;
                // In a networked character-select stage, a community event lobby always joins one
                // local player; otherwise the private lobby decides.
                localPlayers = Game.Current.References.CommunityEvent.IsInLobby()
                    ? 1
                    : privateLobby.LocalPlayerCount();
            }
            else
            {
                // Local character selection fills all slots locally.
                localPlayers = settings.MaxSlots;
            }
        }
        else if (settings.LevelMode == LevelMode.ReplayFile)
        {
            // A replay joins every recorded player so all their inputs come from the file.
            localPlayers = sessionConfig.PlayerCount;
        }
        else
        {
            // At least one local player joins, even when the local player list is empty.
            localPlayers = Mathf.Max(Game.Current.LocalPlayers.Count, 1);
        }

        // Joining must happen after the session exists and before frames are simulated, as the
        // session maps the joined players to LocalPlayerIndices.
        Session.Join(QuantumRoom.UserID, localPlayers);

        UI = ui;

        // Starts CurrentTime at zero at construction.
        TimeOffset = -Time.time;

        LocalComponents.LevelBackgroundComponents = references.Backgrounds;
        // Start position and scale are captured before any camera-driven motion so background
        // updates can offset from them.
        foreach (LevelBackground background in references.Backgrounds)
        {
            background.StartPosition = background.Target.position;
            background.StartScale = background.Target.localScale;
        }

        LocalComponents.CloudComponents = references.Clouds;
        LocalComponents.EffectRegionComponents = references.EffectRegions;

        // Icicle references are matched to local components by array position, so
        // LocalIcicleComponents must have at least as many entries as references.Icicles.
        for (int i = 0; i < references.Icicles.Length; i++)
        {
            IcicleReferences reference = references.Icicles[i];
            LocalComponents.LocalIcicleComponents[i].Reference = reference;
        }


        // Every renderer below each simple grass root becomes its own local entity with a grass
        // component and a time scale sampled at the renderer's position.
        foreach (LevelReferences.SimpleGrassRoot root in references.SimpleGrasRoots)
        {
            Renderer[] renderers = root.Root.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < renderers.Length; i++)
            {
                int entityRef = GetLocalID();

                SimpleGrass simpleGrass = Game.Pool.GetComponent<SimpleGrass>();
                simpleGrass.Renderer = renderers[i];
                simpleGrass.Properties = new MaterialPropertyBlock();
                // Random phase within one period 1/Frequency so neighbouring blades do not move in
                // lockstep; with Frequency 2 the offset lies between 0 and 0.5.
                simpleGrass.Offset = UnityEngine.Random.Range(0f, 1f / root.Frequency);
                simpleGrass.Frequency = root.Frequency;
                simpleGrass.Intensity = root.Intensity;

                // Time scale is looked up at a fixed point, the renderer's position when the level
                // loads.
                LocalTimeScale localTimeScale = Game.Pool.GetComponent<LocalTimeScale>();
                localTimeScale.Position = simpleGrass.Renderer.transform.position;

                Entities.AddEntity(entityRef, simpleGrass, localTimeScale);
            }
        }

        GrassSettings grassSettings = Game.Assets.GeneralGrassSettings;

        // Dynamic grass uses the shared grass settings for its frequency instead of per-root
        // values.
        for (int i = 0; i < references.DynamicGrasRoots.Length; i++)
        {
            Renderer[] renderers = references.DynamicGrasRoots[i].GetComponentsInChildren<Renderer>();

            for (int j = 0; j < renderers.Length; j++)
            {
                int entityRef = GetLocalID();

                DynamicGrass dynamicGrass = Game.Pool.GetComponent<DynamicGrass>();
                dynamicGrass.Renderer = renderers[j];
                dynamicGrass.Properties = new MaterialPropertyBlock();
                // Phase spread over one period of the shared frequency, as for simple grass.
                dynamicGrass.Offset = UnityEngine.Random.Range(0f, 1f / grassSettings.Frequency);

                LocalTimeScale localTimeScale = Game.Pool.GetComponent<LocalTimeScale>();
                localTimeScale.Position = dynamicGrass.Renderer.transform.position;

                Entities.AddEntity(entityRef, dynamicGrass, localTimeScale);
            }
        }

        // Each slow-motion material renderer becomes a local entity whose time scale follows a
        // transform instead of a fixed point.
        for (int i = 0; i < references.SlomotionMaterials.Length; i++)
        {
            int entityRef = GetLocalID();

            SlomotionMaterial slomotionMaterial = Game.Pool.GetComponent<SlomotionMaterial>();
            slomotionMaterial.Renderer = references.SlomotionMaterials[i];
            slomotionMaterial.Properties = new MaterialPropertyBlock();

            // Using the Transform means the sampled time scale follows the object if it moves.
            LocalTimeScale localTimeScale = Game.Pool.GetComponent<LocalTimeScale>();
            localTimeScale.Transform = references.SlomotionMaterials[i].transform;

            Entities.AddEntity(entityRef, slomotionMaterial, localTimeScale);
        }

        // Each referenced legacy animation is driven by the local time scale sampled at its
        // Position transform.
        for (int i = 0; i < references.Animations.Length; i++)
        {
            int entityRef = GetLocalID();

            SlomotionAnimation slomotionAnimation = Game.Pool.GetComponent<SlomotionAnimation>();
            slomotionAnimation.Animation = references.Animations[i].Animation;

            LocalTimeScale localTimeScale = Game.Pool.GetComponent<LocalTimeScale>();
            localTimeScale.Transform = references.Animations[i].Position;

            Entities.AddEntity(entityRef, slomotionAnimation, localTimeScale);
        }

        // Set last, after setup finished without throwing.
        DebugableGame = QuantumGame;
    }

    /// <summary>
    /// Copies a modifier change from the owned simulation into the global game state, then notifies
    /// listeners so they read the new value.
    /// </summary>
    private void OnModifierChanged(EventOnModifierChanged modifierChanged, IDeterministicGame game)
    {
        if (game == QuantumGame)
        {
            Game.Current.CurrentModifier = modifierChanged.Modifier;
            OnModifierChangedCallback?.Invoke(QuantumGame);
            Debug.Log(
                $"OnModifierChanged current inerwalltype: {Game.Current.CurrentModifier.InnerWallType} user: {UserSettings.Modifier.InnerWallType}");
        }
    }

    /// <summary>
    /// Stores a snapshot of all five players after each calculated frame into the PlayerData ring
    /// buffer.
    /// </summary>
    private unsafe void OnFrameCalculated(EventOnFrameCalculated arg1, IDeterministicGame game)
    {
        if (game != QuantumGame)
        {
            return;
        }

        Frame f = QuantumGame.Frames.Current;
        // Slot by f.Count modulo FRAME_DELAY + 1: with a count of 13 the slot is 13 % 6 = 1, and
        // it is overwritten again at count 19.
        int index = f.Count % (FRAME_DELAY + 1);
        for (int i = 0; i < 5; i++)
        {
            PlayerData[index, i] = *f._entities->Player(i);
        }
    }


    /// <summary>
    /// Runs when a game starts; local setup only happens for the owned game, but
    /// OnGameStartCallback fires for any game.
    /// </summary>
    public void OnGameStart(QuantumGame game)
    {
        Debug.Log("On Game Start");
        if (game == QuantumGame)
        {
            RoundSettings settings = QuantumGame.Frames.Current.RuntimeConfig.RoundSettings;
            RoundSettings local = Game.Current.PlayRoundSettings;
            // A mismatch between the simulation's round settings and the locally expected ones is
            // only logged; the game continues.
            if (settings.IsEqual(local))
            {
                Debug.Log("Round match:\n" + settings.Debug_String());
            }
            else
            {
                Debug.LogError("RoundSettingsMissmatch:\nother:\n[" + settings.Debug_String() + "]\nown:\n[" +
                               local.Debug_String() + "]");
            }


            // The i-th entry of the local player start list is spawned for the i-th local player
            // index, so LocalPlayerIndices must have at least as many entries as the list.
            int[] indices = Session.LocalPlayerIndices;
            List<PlayerStartSetting> spawns = Game.Current.LocalPlayers;
            Debug.Log($"Spawn {spawns.Count} players");
            for (int i = 0; i < spawns.Count; i++)
            {
                Session.SendCommand(indices[i], new PlayerSpawnCommand {Settings = spawns[i]});
            }

            if (Settings.ShowUI)
            {
                UI.StartCountdown.PlayFightCountdown();
            }


            // Rewinds scene animations to their start so they begin with the round.
            for (int i = 0; i < References.UnityAnimations.Length; i++)
            {
                var animation = References.UnityAnimations[i];
                animation[animation.clip.name].time = 0;
            }

            // The simulation's modifiers replace whatever modifier was set locally before the
            // start.
            Game.Current.CurrentModifier = settings.Modifiers;
            Debug.Log(
                $"OnGameStart current inerwalltype: {Game.Current.CurrentModifier.InnerWallType} user: {UserSettings.Modifier.InnerWallType}");
        }

        // Called outside the ownership check, so listeners must filter by game themselves.
        OnGameStartCallback?.Invoke(game);
    }

    /// <summary>
    /// Sets up score UI for a spawned player and, if it is a local player on a mouse device, hands
    /// the mouse cursor to it.
    /// </summary>
    private unsafe void OnPlayerSpawned(EventOnPlayerSpawned playerSpawn, IDeterministicGame game)
    {
        if (game != QuantumGame)
        {
            return;
        }

        Frame f = QuantumGame.Frames.Current;
        Player* player = f.GetPlayer(playerSpawn.Player);
        if (player != null)
        {
            if (UI != null)
            {
                List<LocalScoreDisplay> displays = LocalComponents.ScoreDisplays.Displays;

                int teamIndex = player->TeamID.ID;

                // Team mode shares two displays, team 0 and team 1, created on the first spawn;
                // each player then adds a head to the display at its TeamID, so TeamID must be 0
                // or 1.
                if (Settings.TeamMode == TeamMode.Team)
                {
                    if (!_initialized)
                    {
                        displays.Add(UISystem.CreateScoreDisplay(f, UI, 0));
                        displays.Add(UISystem.CreateScoreDisplay(f, UI, 1));
                        _initialized = true;
                    }

                    UISystem.AddHaeadToTeamScoreDisplay(displays[teamIndex], UI, player, teamIndex);
                }
                else
                {
                    // Outside team mode each spawn adds a new display for its own team index.
                    displays.Add(UISystem.CreateScoreDisplay(f, UI, teamIndex));
                }
            }

            // When several local players use mouse devices, the cursor ends up with the last of
            // them to spawn.
            if (Extensions.Contains(Session.LocalPlayerIndices, (int) player->Fields.PlayerRef))
            {
                int playerIndex = Quantum.Retimed.Systems.InputSystem.GetLocalInput(f, player->Fields.PlayerRef).DeviceIndex;
                if (ReInput.players.GetPlayer(playerIndex).controllers.hasMouse)
                {
                    LocalComponents.MouseCursor.Player = player->EntityRef;
                }
            }
        }
    }

    /// <summary>
    /// Pushes the predicted frame to all views; also reads the verified frame, which is handed to
    /// the player update along with the snapshot ring buffer.
    /// </summary>
    public unsafe void OnUpdateView(QuantumGame game)
    {
        QuantumStats.UpdateViewDurationSW.Restart();

        Frame f = game.Frames.Current;
        Frame verified = game.Frames.Verified;

        // Local component state is refreshed from the current frame before the systems below read
        // it.
        LocalComponents.UpdateActiveEntities(f);

        TeamSystem.ApplyPlayerSkins(f, LocalComponents);
        // Players are updated with both the predicted and verified frames plus the delayed
        // snapshots in PlayerData.
        PlayerSystem.UpdatePlayers(f, verified, Session.LocalPlayerIndices, PlayerData, LocalComponents);
        BulletSystem.ApplyVisuals(f, LocalComponents);
        AmmunitionSystem.UpdateAmmunitionDisplay(f, LocalComponents);
        UISystem.DisplayBulletCounts(f, LocalComponents);
        DeathSystem.ApplyDeathState(f, LocalComponents);
        DeathSystem.ApplyDeathPieces(f, LocalComponents);
        TimeSystem.UpdateSlomotionVisuals(f, LocalComponents);
        TimeSystem.ApplyTimeScales(f, LocalComponents);
        IcicleSystem.ApplyIcicleStates(f, LocalComponents);
        UISystem.DisplayOverlayUI(f, UI, LocalComponents);
        UISystem.UpdateQuickChat(QuantumGame, f, Session.LocalPlayerIndices, LocalComponents);
        EnemySystem.UpdateEnemies(f, LocalComponents);

        // Platform views are found by each platform's SettingsIndex into the scene's
        // MovingPlatforms list.
        MovingPlatformIterator movingPlatforms = f.GetAllMovingPlatforms();
        while (movingPlatforms.Next())
        {
            MovingPlatform* platform = movingPlatforms.Current;
            int index = platform->Fields.SettingsIndex;
            References.MovingPlatforms[index].Root.SetPositionAndRotation(platform->Transform2D.Position.ToUnityVector3(),
                platform->Transform2D.Rotation.ToUnityQuaternion());
        }

        // Teleporter views are found by EntityIndex, and each portal view by its index within the
        // teleporter's portal list.
        TeleporterIterator teleporters = f.GetAllTeleporters();
        while (teleporters.Next())
        {
            Quantum.Teleporter* teleporter = teleporters.Current;

            for (int i = 0; i < teleporter->Fields.PortalsSize; i++)
            {
                Portal* portal = teleporter->Fields.Portals(i);
                References.Teleporters[teleporter->EntityIndex].Portals[i].transform.SetPositionAndRotation(
                    portal->Transform.Position.ToUnityVector3(), portal->Transform.Rotation.ToUnityQuaternion());
            }
        }

        // On a networked stage with a moving camera, the camera is stepped on the view side with
        // Unity's frame delta, and only once simulation time has passed zero; otherwise the
        // simulation's own camera state is applied.
        if (Settings.LevelMode == LevelMode.Stage && !Settings.StationaryCam)
        {
            if (f.Global->Time.Time > 0)
            {
                // Pins the struct field so its address can be passed to the pointer-based camera
                // step.
                fixed (CameraMovement* cameraMovement = &CameraMovement)
                {
                    Quantum.Retimed.Systems.CameraSystem.UpdateCameraPositionAndVelocity(f, cameraMovement,
                        Settings.FollowFirstPlayer, Time.deltaTime.ToFP());
                }
            }

            CameraSystem.ApplyCameraPosition(CameraMovement, MainCamera, ShakeOffset);
        }
        else
        {
            // Here the camera comes straight from the simulation's global camera state, so every
            // client shows the same framing.
            CameraSystem.ApplyCameraPosition(f.Global->CameraMovement, MainCamera, ShakeOffset);
        }

        CameraSystem.UpdateBackgrounds(f, LocalComponents, MainCamera);

        EffectSystem.UpdateDecoils(f, LocalComponents);

        // Order matters: sample the local time scales from the frame, advance the local entities
        // by them, then write the results back to the renderers and animations.
        TimeSystem.SetLocalTimeScales(f, Entities);
        TimeSystem.UpdateTime(Entities, Time.deltaTime);
        TimeSystem.ApplyLocalTimeScales(f, Entities);

        DecorationSystem.UpdateClouds(LocalComponents, Time.deltaTime);

        QuantumStats.UpdateViewDurationSW.Stop();
    }


    /// <summary>
    /// Builds the Unity-side counterpart for each simulation entity created, from prefabs or pools
    /// chosen by entity type, and stores it in LocalComponents for updates and for
    /// OnEntityDestroyed to release.
    /// </summary>
    private unsafe void OnEntityCreated(EntityRef entityRef)
    {
        Frame f = QuantumGame.Frames.Current;

        Entity* entity = f.GetEntity(entityRef);

        // Per-type setup first; the enemy and slow-motion circle checks after the switch apply to
        // any type that carries those parts.
        switch (entity->Type)
        {
            case EntityTypes.Player:

                Player* player = (Player*) entity;
                // Player prefab first, then the character skin chosen by BaseSkinID as a child of
                // its Root, placed at the root's origin.
                PlayerReferences playerReference = Object.Instantiate(Game.Assets.PlayerPrefab);
                CharacterReferences charReference = Object.Instantiate(
                    Game.Assets.CharacterSkins[player->PlayerSkin.BaseSkinID].CharacterPrefab,
                    playerReference.Root);
                charReference.transform.localPosition = Vector3.zero;

                PlayerInstance instance = LocalComponents.GetPlayerInstance(entityRef);
                instance.Player = playerReference;
                instance.Character = charReference;

                LocalPlayerSkin localSkin = LocalComponents.GetLocalPlayerSkin(entityRef);
                localSkin.Reset();

                LocalShots shots = LocalComponents.GetLocalShots(entityRef);
                shots.Reset();
                shots.Bullets = playerReference.Bullets;

                LocalQuickChat localQuickChat = LocalComponents.GetLocalQuickChat(entityRef);
                localQuickChat.Reset();
                // The quick chat UI is instantiated on its own, not under the player prefab, so
                // OnEntityDestroyed destroys it separately.
                QuickChatSelection quickChatSelection = Object.Instantiate(Game.Assets.QuickChatSelection);
                localQuickChat.Root = quickChatSelection.transform;
                localQuickChat.QuickChats = quickChatSelection.QuickChats;

                break;

            case EntityTypes.Bullet:
                Bullet* bullet = (Bullet*) entity;

                BulletComponent bulletComponent = bullet->BulletComponent;
                BulletSettingAsset settingAsset = bulletComponent.Settings.GetUnityAsset();
                ColorSkin skin = Game.Assets.ColorSkins[bulletComponent.ColorID];

                LocalBullet localBullet = LocalComponents.GetLocalBullet(entityRef);
                localBullet.Reset();

                // Bullet visuals come from a pool and are returned to it in OnEntityDestroyed.
                localBullet.Reference = Game.Pool.BulletReferencePool.Obtain();

                localBullet.Reference.Renderer.sortingLayerID = settingAsset.SortingLayer;
                localBullet.Reference.Renderer.sortingOrder = settingAsset.SortOrder;

                // Bullet scale follows the current BulletSize modifier at creation; later modifier
                // changes do not rescale existing bullets here.
                var size = f.Global->Modifier.BulletSize.Value().AsFloat;
                localBullet.Reference.transform.SetLocalScale(size);

                foreach (LineRenderer renderer in localBullet.Reference.LineRenderers)
                {
                    renderer.sortingLayerID = localBullet.Reference.Renderer.sortingLayerID;
                    // Trails sort one order below the bullet renderer so they draw behind it.
                    renderer.sortingOrder = localBullet.Reference.Renderer.sortingOrder - 1;

                    var color = skin.Color;
                    color.a = Game.Assets.GeneralBulletSettings.TrailAlpha;
                    renderer.material.SetColor(BulletSystem.TintColor, color);

                    // Trail width scales with bullet size: TrailWidth 0.2 at size 1.5 gives 0.3.
                    renderer.widthMultiplier = settingAsset.TrailWidth * size;
                }

                break;

            case EntityTypes.BulletRipple:
                LocalBulletRipple localBulletRipple = LocalComponents.GetLocalBulletRipple(entityRef);
                localBulletRipple.Renderer = Game.Pool.BulletRipplePool.Obtain();
                break;
            case EntityTypes.AmmunitionCrate:

                AmmunitionCrate* crate = (AmmunitionCrate*) entity;

                LocalRespawnableAmmunition localRespawnable = LocalComponents.GetLocalRespawnableAmmunition(entityRef);
                // Crates use scene objects looked up by the entity's index; they are scene-owned,
                // so destruction releases nothing for them.
                localRespawnable.Reference = References.AmmunitionReferences[entityRef.Index];

                break;

            case EntityTypes.DestructionPiece:
                DestructionPiece* piece = (DestructionPiece*) entity;

                // A destruction piece copies the position and scale of its parent player's
                // skeleton, so the parent's PlayerInstance must still exist.
                Entity* playerEntity = f.GetEntity(piece->Fields.Parent);
                PlayerInstance playerInstance = LocalComponents.GetPlayerInstance(playerEntity->EntityRef);
                Transform charTransform = playerInstance.Character.SkeletonAnimation.transform;
                Vector3 position = charTransform.position;
                Vector3 localScale = charTransform.localScale;


                DestructionPieceReference pieceReference =
                    Object.Instantiate(Game.Assets.DestructionPiecePrefab);
                Transform pieceTransform = pieceReference.transform;
                pieceTransform.localScale = localScale;
                pieceTransform.position = position;

                // The piece shows the mesh and material of the character part at PieceID.
                pieceReference.Filter.mesh = playerInstance.Character.Parts[piece->Fields.PieceID].mesh;
                pieceReference.Renderer.sharedMaterial =
                    playerInstance.Character.RenderParts[piece->Fields.PieceID].sharedMaterial;

                LocalComponents.SetDestructionPieceReference(entityRef, pieceReference);

                break;

            case EntityTypes.SlowmotionSoundEffect:
                SlowmotionSoundEffect* effect = (SlowmotionSoundEffect*) entity;
                LocalSoundEffect localSoundEffect = LocalComponents.GetLocalSoundEffect(entityRef);
                SoundEffectAsset soundAsset = UnityDB.FindAsset<SoundEffectAsset>(effect->Fields.SoundEffect.Id);

                AudioSource source = Game.Pool.AudioSources.Obtain();

                SoundUtil.Play(soundAsset, source);
                localSoundEffect.Source = source;
                // The pitch right after playing is stored with the pooled source.
                localSoundEffect.DefaultPitch = source.pitch;
                break;

            case EntityTypes.SlowmotionParticleEffect:
                SlowmotionParticleEffect* particleEffect = (SlowmotionParticleEffect*) entity;
                LocalParticleEffect localParticleEffect = LocalComponents.GetLocalParticleEffect(entityRef);

                int id = particleEffect->Fields.ParticleEffect.Id;
                ParticleSystems particleSystems = Game.Pool.ParticlePools.Obtain(id);

                int colorID = particleEffect->Fields.ColorID;


                particleSystems.transform.position = particleEffect->Transform2D.Position.ToUnityVector3();
                particleSystems.transform.rotation =
                    MathUtil.RotationFromRadAngle(particleEffect->Transform2D.Rotation.AsFloat);

                foreach (ParticleSystem system in particleSystems.Systems)
                {
                    // Play(false) starts each listed system without also starting its child
                    // systems.
                    system.Play(false);
                }


                // For muzzle flashes, the first color key of the second system's
                // color-over-lifetime gradient is tinted with the shooter's color skin, so Systems
                // needs at least two entries.
                if (particleSystems.Type == ParticleType.MuzzleFlash)
                {
                    ParticleSystem.ColorOverLifetimeModule module = particleSystems.Systems[1].colorOverLifetime;
                    Color color = Game.Assets.ColorSkins[colorID].Color;

                    // The gradient's key array and the module are copies, so the edited keys and
                    // gradient are assigned back for the change to take effect.
                    Gradient gradient = module.color.gradient;
                    GradientColorKey[] keys = gradient.colorKeys;
                    keys[0].color = color;
                    gradient.colorKeys = keys;

                    module.color = gradient;
                }

                localParticleEffect.AssetObjectID = id;
                localParticleEffect.Systems = particleSystems;


                break;

            case EntityTypes.Decoil:

                Decoil* decoil = (Decoil*) entity;

                LocalDecoil localDecoil = LocalComponents.GetLocalDecoil(entityRef);

                Transform2D decoilTransform = decoil->Transform2D;

                int assetId = decoil->Fields.DecoilEffect.Id;

                localDecoil.AssetObjectID = assetId;
                localDecoil.References = Game.Pool.DecoilReferencePools.Obtain(assetId);

                localDecoil.References.transform.position = decoilTransform.Position.ToUnityVector2();
                localDecoil.References.transform.rotation = MathUtil.RotationFromRadAngle(decoilTransform.Rotation.AsFloat);

                break;
            case EntityTypes.EnemySpawner:
                EnemySpawner* spawner = (EnemySpawner*) entity;
                LocalEnemySpawner localSpawner = LocalComponents.GetLocalEnemySpawner(entityRef);

                EnemySettingsAsset spawnerAsset = spawner->Fields.Settings.GetUnityAsset();

                localSpawner.References = Object.Instantiate(spawnerAsset.EnemySpawner,
                    spawner->Transform2D.Position.ToUnityVector3(), Quaternion.identity);
                break;
        }


        // Enemy visuals come from a pool keyed by the enemy settings id, and that id is stored so
        // OnEntityDestroyed returns the object to the same pool.
        Enemy* enemy = Entity.GetEnemy(entity);

        if (enemy != null)
        {
            int assetID = enemy->Settings.Id;

            LocalEnemy localEnemy = LocalComponents.GetLocalEnemy(entityRef);

            EnemyReferences references = Game.Pool.EnemyPools.Obtain(assetID);

            references.transform.position = Entity.GetTransform2DPositionOrDefault(entity).ToUnityVector3();

            localEnemy.Instance = references;
            localEnemy.AssetObjectID = assetID;

            ColorSkin skin = Game.Assets.ColorSkins[enemy->Settings.ColorID];

            foreach (EnemyLifeUI life in references.Lifes)
            {
                life.Background.color = skin.DarkColor;
                life.Forground.color = skin.Color;
            }
        }


        // Any entity with a slow-motion circle gets a bubble instance at its position; it is
        // destroyed, not pooled, on removal.
        if (Entity.GetSlowmotionCircle(entity) != null)
        {
            LocalSlowmotionCircle localCirlce = LocalComponents.GetLocalSlowmotionCircle(entityRef);

            Vector3 position = Entity.GetTransform2DPositionOrDefault(entity).ToUnityVector3();
            DepricatedRetimed.References.SlowmotionReferences references =
                Object.Instantiate(Game.Assets.SlowmotionBubble, position, Quaternion.identity);

            LocalSlowmotionCircle localComponent = LocalComponents.GetLocalSlowmotionCircle(entityRef);
            localComponent.Root = references.transform;
            localComponent.Circle = references.Circle;
            localComponent.SoundStart = references.SlomotionStart;
            localComponent.SoundLoop = references.SlomotionLoop;
        }
    }

    /// <summary>
    /// Releases what OnEntityCreated set up: pooled objects go back to their pool, using the stored
    /// asset id where pools are keyed, and instantiated objects are destroyed.
    /// </summary>
    private void OnEntityDestroyed(EntityRef entityRef)
    {
        Frame f = QuantumGame.Frames.Current;


        // Dispatch uses the type stored in the reference itself.
        switch (entityRef.Type)
        {
            case EntityTypes.Player:
                Object.Destroy(LocalComponents.GetPlayerInstance(entityRef).Player.gameObject);
                Object.Destroy(LocalComponents.GetLocalQuickChat(entityRef).Root.gameObject);
                break;
            case EntityTypes.Bullet:
                Game.Pool.BulletReferencePool.Return(LocalComponents.GetLocalBullet(entityRef).Reference);
                break;
            case EntityTypes.AmmunitionCrate:
                // Crate views belong to the scene and stay.
                break;
            case EntityTypes.BulletRipple:
                LocalBulletRipple localBulletRipple = LocalComponents.GetLocalBulletRipple(entityRef);
                Game.Pool.BulletRipplePool.Return(localBulletRipple.Renderer);
                break;
            case EntityTypes.Decoil:
                LocalDecoil localDecoil = LocalComponents.GetLocalDecoil(entityRef);
                Game.Pool.DecoilReferencePools.Return(localDecoil.References, localDecoil.AssetObjectID);
                break;
            case EntityTypes.DestructionPiece:
                Object.Destroy(LocalComponents.GetDestructionPieceReference(entityRef).gameObject);
                break;
            case EntityTypes.SlowmotionParticleEffect:
                LocalParticleEffect localParticle = LocalComponents.GetLocalParticleEffect(entityRef);
                Game.Pool.ParticlePools.Return(localParticle.Systems, localParticle.AssetObjectID);
                break;
            case EntityTypes.SlowmotionSoundEffect:
                LocalSoundEffect localSoundEffect = LocalComponents.GetLocalSoundEffect(entityRef);
                Game.Pool.AudioSources.Return(localSoundEffect.Source);
                break;
            case EntityTypes.EnemySpawner:
                Object.Destroy(LocalComponents.GetLocalEnemySpawner(entityRef).References.gameObject);
                break;
        }

        // Checked for every type, matching the per-part setup after the switch in OnEntityCreated;
        // only entities with a stored enemy view return one.
        LocalEnemy localEnemy = LocalComponents.GetLocalEnemy(entityRef);
        if (localEnemy != null)
        {
            Game.Pool.EnemyPools.Return(localEnemy.Instance, localEnemy.AssetObjectID);
        }

        LocalSlowmotionCircle localSlowmotionCircle = LocalComponents.GetLocalSlowmotionCircle(entityRef);
        if (localSlowmotionCircle != null)
        {
            Object.Destroy(localSlowmotionCircle.Root.gameObject);
        }
    }

    /// <summary>
    /// Shakes the camera on any player death in the owned game.
    /// </summary>
    private void OnPlayerDied(EventOnPlayerDied player, IDeterministicGame deterministicGame)
    {
        if (deterministicGame != QuantumGame)
        {
            return;
        }

        ScreenshakeSetting settings = Game.Assets.PlayerDeathScreenshake;

        // Tweens ShakeOffset through getter and setter lambdas; the offset is added whenever the
        // camera position is applied.
        DG.Tweening.DOTween.Shake(() => ShakeOffset, v => ShakeOffset = v,
            settings.Duration, settings.Strength, settings.Vibrato, settings.Randomness);
    }

    /// <summary>
    /// Shows a localized banner for wave and set-point messages; without a UI it does nothing.
    /// </summary>
    private unsafe void OnShowIngameMessage(EventShowIngameMessage message, IDeterministicGame deterministicGame)
    {
        if (deterministicGame != QuantumGame || UI == null)
        {
            return;
        }

        string text = "";
        Color color = Color.white;
        // The wave counter is PhaseIndex + 2 over the phase count: with PhaseIndex 0 and three
        // phases the text is 2/3, tinted with the current level's color.
        if (message.Message == EIngameMessage.NewWave)
        {
            Frame f = QuantumGame.Frames.Current;
            Mission mission = WaveSystem.CurrentMission(f.RuntimeConfig.RoundSettings);
            string number = $"{f.Global->ActiveWave.PhaseIndex + 2}/{mission.Phases.Length}";
            UI.WaveCountText.text = number;
            text = $"<line-height=50%>{ScriptLocalization.Menu.NewWave}\n <size=50%>{number}";
            color = Game.Assets.LevelSettings.Levels[Settings.LevelIndex].Color;
        }
        else if (message.Message == EIngameMessage.TeamWonSetPoint)
        {
            // Team 0 is named green, any other team yellow; the translation receives that name as
            // its parameter and the banner uses the team's color skin.
            string teamName = message.TeamID == 0 ? ScriptLocalization.Menu.TeamGreen : ScriptLocalization.Menu.TeamYellow;
            text = LocalizationManager.GetTranslation("Menu/PointForTeam",
                a => teamName);

            color = Game.Assets.ColorSkins[message.TeamID].Color;
        }


        // Message types not handled above show an empty white banner. Turning the root off and on
        // again reruns its enable-time behaviour even while it is already visible.
        UI.MessageRoot.gameObject.SetActive(false);
        UI.MessageText.Color = color;
        UI.MessageText.Text = text;
        UI.MessageRoot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Maps simulation achievement events to platform achievement ids for the owned game, never
    /// during replays.
    /// </summary>
    private void OnSetAchievement(EventSetAchievement data, IDeterministicGame game)
    {
        if (QuantumGame != game || Settings.LevelMode == LevelMode.ReplayFile)
        {
            return;
        }

        // Events with no player count for everyone; otherwise only a local player's events are
        // recorded. An unknown type throws.
        if (data.Player == PlayerRef.None || QuantumGame.PlayerIsLocal(data.Player))
        {
            switch (data.Type)
            {
                case AchievementType.SixShotsSixKills:
                    SteamStatsWrapper.SetAchievement("6_SHOTS_6_KILLS");
                    break;

                case AchievementType.Airborn1:
                    SteamStatsWrapper.SetAchievement("AIRBORN_0");
                    break;
                case AchievementType.Airborn2:
                    SteamStatsWrapper.SetAchievement("AIRBORN_1");
                    break;

                case AchievementType.LongSlowMotion:
                    SteamStatsWrapper.SetAchievement("LONG_SLOWMOTION");
                    break;

                case AchievementType.OldBullet:
                    SteamStatsWrapper.SetAchievement("OLD_BULLET");
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Achievements are pushed right away; stat increments in OnIncreaseStat are not
            // followed by this call.
            SteamStatsWrapper.ApplyStats();
        }
    }

    /// <summary>
    /// Maps simulation stat events to platform stats, with the same owned-game, replay and
    /// local-player filter as achievements.
    /// </summary>
    private void OnIncreaseStat(EventIncreaseStat data, IDeterministicGame game)
    {
        if (QuantumGame != game || Settings.LevelMode == LevelMode.ReplayFile)
        {
            return;
        }

        if (data.Player == PlayerRef.None || QuantumGame.PlayerIsLocal(data.Player))
        {
            switch (data.Stat)
            {
                case StatType.EnemiesKilled:
                    SteamStatsWrapper.IncrementStat("ENEMIE_KILLED", data.Increment.AsInt);
                    break;
                case StatType.DuckBombDestroyed:
                    SteamStatsWrapper.IncrementStat("DUCK_BOMB_DESTROYED", data.Increment.AsInt);
                    break;
                case StatType.Dashed:
                    SteamStatsWrapper.IncrementStat("DASH_COUNT", data.Increment.AsInt);
                    break;
                case StatType.AmmunitionCollected:
                    SteamStatsWrapper.IncrementStat("AMMUNITION_COLLECTED", data.Increment.AsInt);
                    break;
                case StatType.Killed:
                    SteamStatsWrapper.IncrementStat("KILL_COUNT", data.Increment.AsInt);
                    break;
                case StatType.SlomotionDuration:
                    // Slow-motion duration is the only stat sent as a float; the others are
                    // truncated to integers.
                    SteamStatsWrapper.IncrementStat("TOTAL_SLOWMOTION_DURATION", data.Increment.AsFloat);
                    break;

                case StatType.Deaths:
                    SteamStatsWrapper.IncrementStat("DEATH_COUNT", data.Increment.AsInt);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Tears the match down; must be called once before the instance is dropped so the static event
    /// handlers are removed.
    /// </summary>
    public void Destroy()
    {
        // Unpausing first restores Time.timeScale to 1 and resumes music for whatever runs next.
        if (Paused)
        {
            UnPause();
        }

        Debug.Log($"Inside Room {PhotonNetwork.inRoom}");
        LocalComponents.Destroy();
        Session.Destroy();

        if (UI != null)
        {
            Object.Destroy(UI.gameObject);
        }

        Debug.Log($"Inside Room {PhotonNetwork.inRoom}");

        // Removes exactly the subscriptions added in the constructor.
        Game.DebugOnDrawGizmos -= OnDrawGizmos;

        Callbacks.OnPollInput -= PollInput;
        Callbacks.OnUpdateView -= OnUpdateView;
        Callbacks.OnGameStart -= OnGameStart;
        LocalComponents.OnCreate -= OnEntityCreated;
        LocalComponents.OnDestroy -= OnEntityDestroyed;

        EventOnPlayerDied.OnRaisedFromGame -= OnPlayerDied;
        EventShowIngameMessage.OnRaisedFromGame -= OnShowIngameMessage;
        EventOnPlayerSpawned.OnRaisedFromGame -= OnPlayerSpawned;
        EventPause.OnRaisedFromGame -= OnPause;
        EventOnFrameCalculated.OnRaisedFromGame -= OnFrameCalculated;
        EventIncreaseStat.OnRaisedFromGame -= OnIncreaseStat;
        EventSetAchievement.OnRaisedFromGame -= OnSetAchievement;
        EventOnNewChatEntry.OnRaisedFromGame -= OnNewChatEntry;
        EventOnModifierChanged.OnRaisedFromGame -= OnModifierChanged;

        // Fields are nulled, so calling any frame-dependent method after Destroy fails.
        Session = null;
        QuantumGame = null;
        LocalComponents = null;

        // Puts the camera back where it was before the constructor ran.
        CameraSystem.SetCameraPosition(MainCamera, PreviouseCameraPosition);
    }

    /// <summary>
    /// Adds a quick chat line for the sending player, using a localization key built from the chat
    /// type.
    /// </summary>
    private unsafe void OnNewChatEntry(EventOnNewChatEntry entry, IDeterministicGame game)
    {
        if (game != QuantumGame)
        {
            return;
        }

        Player* player = FrameUtil.GetPlayerByPlayerRef(QuantumGame.Frames.Current, entry.Player);

        if (player != null)
        {
            // The key is QuickChat/ followed by the enum name of the chat type.
            string text = $"QuickChat/{entry.Type}";
            Game.Current.References.Chat.AddChat(player, text);
        }
    }

    private void OnDrawGizmos()
    {
        QuantumGameGizmos.OnDrawGizmos(QuantumGame);
    }


    /// <summary>
    /// Advances the session once per Unity frame; speed scales the step for replays and local play.
    /// </summary>
    public unsafe void Update(float speed = 1)
    {
        QuantumStats.SimulationDurationSW.Restart();
        try
        {
            // Mouse motion is summed every frame and cleared when PollInput reads it, so movement
            // between polls is not lost.
            if (QuantumGame?.Frames?.Current is { } f)
            {
                LocalComponents.MouseCursor.MouseMovementSinceLastInput +=
                    new Vector2(UnityEngine.Input.GetAxis("mouse x"), UnityEngine.Input.GetAxis("mouse y"));
            }
            
            // Only during local controller play with the round running: a controller disconnect
            // opens the pause overlay, and otherwise an open platform overlay does.
            if (Game.Current.MainState.State == EGameState.Play && Settings.LevelMode == LevelMode.Controller)
            {
                if (QuantumGame?.Frames?.Current is { } frame && frame.Global->Round.State == RoundState.Running)
                {
                    // A disconnect is reported once, on the frame it is first seen; the overlay
                    // check is skipped on that frame.
                    if (ControllerDisconnected(frame, DisconnectedPlayers, out Rewired.Player disconnectedDevice,
                        out string playerName))
                    {
                        PauseOverlay.OnControllerDisconnected(disconnectedDevice, playerName);
                    }
                    else if (SteamWrapper.OverlayActivated)
                    {
                        PauseOverlay.OnSteamOverlayOpened();
                    }
                }
            }

            // Networked stages step the session without a delta; replays use scaled delta times
            // speed.
            if (Settings.LevelMode == LevelMode.Stage)
            {
                Session.Update();
            }
            else if (Settings.LevelMode == LevelMode.ReplayFile)
            {
                Session.Update(Time.deltaTime * speed);
            }
            else
            {
                // Local play uses the unscaled delta unless it reaches a full second, then falls
                // back to the scaled delta: a 0.016 s frame at speed 1 steps 0.016.
                Session.Update((Time.unscaledDeltaTime < 1 ? Time.unscaledDeltaTime : Time.deltaTime) * speed);
            }
        }
        catch (Exception e)
        {
            // Exceptions are logged and swallowed so the stopwatch still stops and the next frame
            // runs again.
            Debug.LogException(e);
        }

        QuantumStats.SimulationDurationSW.Stop();
    }

    /// <summary>
    /// Checks each player's input device; returns true only when a player changes from connected to
    /// disconnected since the last call, and reports that player.
    /// </summary>
    private static unsafe bool ControllerDisconnected(Frame f, bool[] previous, out Rewired.Player disconnectedDevice, out string playerName)
    {
        bool disconnect = false;
        disconnectedDevice = null;
        playerName = null;

        PlayerIterator playerIterator = f.GetAllPlayers();
        while (playerIterator.Next())
        {
            Player* p = playerIterator.Current;
            int index = Quantum.Retimed.Systems.InputSystem.GetLocalInput(f, p->EntityIndex).DeviceIndex;
            Rewired.Player rewiredPlayer = ReInput.players.GetPlayer(index);
            Rewired.Player.ControllerHelper controllers = rewiredPlayer.controllers;

            // A player counts as disconnected when no joystick and no keyboard are assigned.
            bool isDiconnected = controllers.joystickCount == 0 && !controllers.hasKeyboard;
            // The stored state is updated on any change, so reconnecting resets it silently and a
            // later disconnect is reported again.
            if (previous[p->EntityIndex] != isDiconnected)
            {
                previous[p->EntityIndex] = isDiconnected;
                // With several new disconnects in one call, the last player checked is the one
                // reported.
                if (isDiconnected)
                {
                    disconnect = true;
                    disconnectedDevice = InputHandler.GetDevicePlayer(f, p);
                    playerName = GetPlayerNameCensored(p->PlayerSkin);
                }
            }
        }

        return disconnect;
    }

    /// <summary>
    /// Handles pause events from the owned game; an unknown pause type throws.
    /// </summary>
    private void OnPause(EventPause pause, IDeterministicGame game)
    {
        if (game != QuantumGame)
        {
            return;
        }


        switch (pause.Type)
        {
            case PauseType.PauseOverlay:
                if (UI != null)
                {
                    UI.StartCountdown.StopCountdown();
                }

                Pause();
                break;

            // Resume only clears the overlay and replays the countdown; the game stays paused
            // until an UnPause event arrives.
            case PauseType.Resume:
                PauseOverlay.ResetOverlayState();
                if (UI != null)
                {
                    UI.StartCountdown.PlayFightCountdown();
                }
                break;

            case PauseType.UnPause:
                UnPause();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Registered as the input poll callback; builds one player's input for the current tick from
    /// random values, the device bound to that player, or an empty input while the pause overlay is
    /// open.
    /// </summary>
    public unsafe Photon.Deterministic.Tuple<Quantum.Input, DeterministicInputFlags> PollInput(QuantumGame game, int index)
    {
        PlayerInputSettings settings = Game.Assets.PlayerInputSetting;
        UsableInput i = new UsableInput();

        // Random input only changes once its timer passes; until then the last random input is
        // repeated.
        if (Settings.RandomInput)
        {
            i = LastRandomInput[index];

            // Each new roll holds for 0.2 to 0.4 seconds before the next one.
            if (Time.time > NextRandomInput[index])
            {
                Vector2 direction = UnityEngine.Random.insideUnitCircle;
                Vector2 aimingDirection = UnityEngine.Random.insideUnitCircle;

                i.AimingAboveThreshold = false;
                bool horizontalBelowThreshold = Mathf.Abs(direction.x) < settings.HorizontalInputThreshold;

                // Aim uses the random aim vector if it passes the threshold, otherwise the
                // movement vector, otherwise aim stays below threshold.
                if (aimingDirection.magnitude > settings.AimInputThreshold)
                {
                    i.AimingAboveThreshold = true;
                    i.AimingAngle = MathUtil.AngleFromDirection(aimingDirection.normalized).ToFP();
                }
                else if (direction.magnitude > settings.AimInputThreshold)
                {
                    i.AimingAboveThreshold = true;
                    i.AimingAngle = MathUtil.AngleFromDirection(direction.normalized).ToFP();
                }

                i.MoveAngleAboveThreshold = direction.magnitude > settings.HorizontalInputThreshold;
                i.MoveDirection = horizontalBelowThreshold ? (sbyte) 0 : (sbyte) Mathf.Sign(direction.x);
                i.MoveAngle = MathUtil.AngleFromDirection(direction.normalized).ToFP();
                i.Ducking = direction.y < settings.DuckingThreshold;
                i.Slide = RandomUtil.RandomBool();
                i.Jump = RandomUtil.RandomBool();
                i.Dash = RandomUtil.RandomBool();
                i.Fire = RandomUtil.RandomBool();
                i.ControllerMode = true;
                LastRandomInput[index] = i;
                NextRandomInput[index] = Time.time + UnityEngine.Random.Range(0.2f, 0.4f);
            }
        }
        else if (!Game.Current.PauseOverlayActive)
        {
            // The device is found through the local input mapping for this player slot, not the
            // slot number itself.
            Frame f = game.Frames.Current;

            int playerIndex = Quantum.Retimed.Systems.InputSystem.GetLocalInput(f, index).DeviceIndex;
            Rewired.Player player = ReInput.players.GetPlayer(playerIndex);

            Vector2 direction = player.GetAxis2D((int) KeyCodes.Horizontal, (int) KeyCodes.Vertical);
            Vector2 aimingDirection = player.GetAxis2D((int) KeyCodes.R_Horizontal, (int) KeyCodes.R_Vertical);

            bool mouse = player.controllers.hasMouse;
            bool detectedMovement = false;

            bool quickChat = false;
            // With a mouse, the summed mouse motion moves a virtual cursor around the player, and
            // the aim is the cursor offset.
            if (mouse)
            {
                Vector2 mouseMovement = LocalComponents.MouseCursor.MouseMovementSinceLastInput;
                detectedMovement = mouseMovement.magnitude >= 1;
                // While simulation time is stopped the cursor does not move.
                aimingDirection = f.Global->Time.TimeScale > 0 ? mouseMovement : Vector2.zero;
                

                // Cleared here so the next poll only sees motion since this one.
                LocalComponents.MouseCursor.MouseMovementSinceLastInput = Vector2.zero;

                Vector2 pos = LocalComponents.MouseCursor.MousePosition;
                // The cursor moves by 0.1 times sensitivity times the mouse delta.
                pos += 0.1f * UserSettings.MouseSensitivity * aimingDirection;

                float distance = pos.magnitude;
                // The cursor is kept inside a circle of radius MouseAimDistance: with distance 5,
                // a position (6, 8) of length 10 becomes (3, 4).
                if (distance > settings.MouseAimDistance)
                {
                    pos = (pos / distance) * settings.MouseAimDistance;
                }

                // Aim becomes the cursor offset relative to the radius, of length at most 1; (3,
                // 4) at radius 5 gives (0.6, 0.8).
                aimingDirection = pos / settings.MouseAimDistance;

                LocalComponents.MouseCursor.MousePosition = pos;

                LocalQuickChat chat =
                    LocalComponents.GetLocalQuickChat(EntityRef.Create(EntityTypes.Player, index));

                // While quick chat is open or confirming, actions bound to the left mouse button
                // are ignored so a chat click does not also fire or jump.
                quickChat = chat.ConfirmButtonPressed || chat.IsActive;
            }

            // Mouse players always count as aiming, even with no motion this tick.
            i.AimingAboveThreshold = mouse;

            bool horizontalBelowThreshold = Mathf.Abs(direction.x) < settings.HorizontalInputThreshold;

            if (aimingDirection.magnitude > settings.AimInputThreshold || mouse)
            {
                i.AimingAboveThreshold = true;
                i.AimingAngle = MathUtil.AngleFromDirection(aimingDirection.normalized).ToFP();
            }
            else if (direction.magnitude > settings.AimInputThreshold)
            {
                i.AimingAboveThreshold = true;
                i.AimingAngle = MathUtil.AngleFromDirection(direction.normalized).ToFP();
            }

            // With a mouse and dash-in-aim-direction enabled, the move angle comes from the aim,
            // so dashes follow the cursor.
            i.MoveAngleAboveThreshold = mouse && UserSettings.DashInAimDirection ||
                                        direction.magnitude > settings.HorizontalInputThreshold;
            i.MoveDirection = horizontalBelowThreshold ? (sbyte) 0 : (sbyte) Mathf.Sign(direction.x);
            i.MoveAngle = MathUtil.AngleFromDirection(
                mouse && UserSettings.DashInAimDirection ? aimingDirection.normalized : direction.normalized).ToFP();
            i.Ducking = direction.y < settings.DuckingThreshold;
            // Move direction is -1, 0 or 1 from the horizontal stick sign, ducking is set by a low
            // vertical value, and each button is read through the left-mouse filter.
            i.Slide = GetButtonIgnoringMouse0(player, (int) KeyCodes.Slide, quickChat);
            i.Jump = GetButtonIgnoringMouse0(player, (int) KeyCodes.Jump, quickChat);
            i.Dash = GetButtonIgnoringMouse0(player, (int) KeyCodes.Dash, quickChat);
            i.Fire = GetButtonIgnoringMouse0(player, (int) KeyCodes.Fire, quickChat);

            UIInput uiInput = Game.Current.UIInput;

            // In mouse UI mode the menu is driven by hover index, movement and click; otherwise
            // confirm comes from the accept button.
            if (mouse && uiInput.InputType == InputType.Mouse)
            {
                i.ControllerMode = false;
                i.MouseMoved = detectedMovement;
                i.MouseIndex = uiInput.MouseHoverIndex;
                i.Confirm = uiInput.Mouse;
            }
            else
            {
                i.ControllerMode = true;
                i.Confirm = player.GetButton((int) KeyCodes.UiAccept);
            }

            i.NavigateRight = player.GetButton((int) KeyCodes.UiRight);
            // Left and down read the negative side of the same axis actions as right and up.
            i.NavigateLeft = player.GetNegativeButton((int) KeyCodes.UiRight);

            i.NavigateUp = player.GetButton((int) KeyCodes.UiUp);
            i.NavigateDown = player.GetNegativeButton((int) KeyCodes.UiUp);

            i.Abort = player.GetButton((int) KeyCodes.UiAbort);

            i.ActionTop1 = player.GetButton((int) KeyCodes.ActionTop1);
            i.ActionTop2 = player.GetButton((int) KeyCodes.ActionTop2);
        }

        // Both game and UI data are encoded into one input, sent with the repeatable flag.
        return Photon.Deterministic.Tuple.Create(new Quantum.Input {GameData = i.EncodeGameData(), UIData = i.EncodeUIData()},
            DeterministicInputFlags.Repeatable);
    }

    /// <summary>
    /// Reads a button, but when asked, reports false if the first button mapping for the action is
    /// the left mouse button; other first bindings are read normally.
    /// </summary>
    public static bool GetButtonIgnoringMouse0(Rewired.Player player, int actionID, bool ignoreMouse0)
    {
        if (ignoreMouse0)
        {
            ActionElementMap map = player.controllers.maps.GetFirstButtonMapWithAction(actionID);
            if (map != null && map.elementIdentifierName == "Left Mouse Button")
            {
                return false;
            }
        }
        
        return player.GetButton(actionID);
    }

    /// <summary>
    /// Reads the player's name from the skin's character array and falls back to the base skin's
    /// name when it is empty or fails the profanity check.
    /// </summary>
    public static unsafe string GetPlayerNameCensored(PlayerSkin skin)
    {
        string name = ArrayUtil.GetStringFromCharArray(skin.Name, skin.NameLength);
        if (string.IsNullOrEmpty(name) || NintendoUtil.HasWordProfanity(name))
        {
            name = Game.Assets.CharacterSkins[skin.BaseSkinID].Name;
        }

        return name;
    }

    /// <summary>
    /// Switches between the two pause states.
    /// </summary>
    public void TogglePause()
    {
        if (Paused)
        {
            UnPause();
        }
        else
        {
            Pause();
        }
    }

    /// <summary>
    /// Freezes Unity time and pauses menu music; does nothing if already paused.
    /// </summary>
    public void Pause()
    {
        if (Paused)
        {
            return;
        }

        Paused = true;
        PauseStart = Time.time;

        MusicSystem.Pause(Game.Current.MenuMusic);

        // Time.timeScale 0 stops scaled time for all Unity code, not just this match.
        Time.timeScale = 0;
    }

    /// <summary>
    /// Resumes time and music, and removes the paused span from the match clock; does nothing if
    /// not paused.
    /// </summary>
    public void UnPause()
    {
        if (!Paused)
        {
            return;
        }

        Paused = false;
        // Subtracts the Time.time that passed since Pause: paused at 20 and unpaused at 25,
        // TimeOffset drops by 5, so CurrentTime continues from where it stopped.
        TimeOffset += PauseStart - Time.time;

        MusicSystem.UnPause(Game.Current.MenuMusic,
            Settings.LevelMode == LevelMode.ReplayFile);

        Time.timeScale = 1;
    }

    /// <summary>
    /// Returns the current id and then advances it: first call 0, next 1; ids are never reused
    /// within a match.
    /// </summary>
    public int GetLocalID()
    {
        return NextLocalID++;
    }
}
