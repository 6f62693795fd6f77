/*
 * Runs the game's global lifecycle: it sets up shared statics once, waits for the main scene, then
 * collects every IState component, sorts them by priority and enters the start state. Each frame
 * Update polls input, sets cursor visibility and lock, and drives the main StateData, then the
 * pause StateData while the overlay is active. State changes go through InternalChangeGameState,
 * which exits, keeps or enters states, queues changes requested mid-change and records history
 * that NavigateBack pops. The static PlaySound overloads draw AudioSources from a shared pool
 * created in Awake.
 */
using Quantum;
using Steamworks;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.EventSystems;
using Rewired;
using TMPro;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Util;

/// <summary>
///   Singleton Class responsible for the state management.
/// </summary>
public class Game : MonoBehaviour {
	public const int ID_CYCLE_COUNT = 2;
	public const int MAX_SCORE = 15;
	public const int MAX_PLAYABLE_TEAM_ID = 5;
	public const int MAX_PLAYABLE_ROUNDS = 6;
	public const int MAX_LEVEL_COUNT = 10;
	public const int UNUSED_TEAM_ID = -1;
	public const int UNUSED_ENTITY_ID = -1;
	public const int ENVIRONMENT_TEAM_ID = -2;
	public const int ENVIRONMENT_PLAYER_ID = -2;
	public const int CONTACT_POINT_COUNT = 20;
	public const bool PAUSE_ON_EXCEPTION = false;

	public string MainSceneName = "Main";

	[NonSerialized] public EGameState StartState = EGameState.StartScreen;
	public static Texture2D WhiteTexture;

	//Assets
	[SerializeField] AssetsReferences _assetsInspector;
	public static AssetsReferences Assets;
	[SerializeField] GameSettingsScriptableObject _gameSettings;

	public MainSceneReferences References;

	public RoundSettings PlayRoundSettings;
	public List<PlayerStartSetting> LocalPlayers = new List<PlayerStartSetting>();
	public QuantumWorld ActiveWorld;
	public Modifier CurrentModifier;
	public OnlineRoom OnlineRoom;
	public MusicInstance MenuMusic = new MusicInstance();

	public StateData MainState = new StateData();
	public StateData PauseState = new StateData();
	public UIInput OverlayInput = new UIInput();
	public static Game Current;
	public EGameState State {
		get {
			return MainState.State;
		}
	}

	// PoolManager to make instantiating/destroying object less GC intensive
	public static PoolManager Pool;
	public static Pool<AudioSource> AudioSources;

	// Colliders collected by OverlapAreaNonAlloc
	public static Collider2D[] Colliders = new Collider2D[20];
	/// <summary>
	/// Shared scratch buffer sized by CONTACT_POINT_COUNT, so callers must not expect more than
	/// that many contacts.
	/// </summary>
	public static ContactPoint2D[] ContactPoints = new ContactPoint2D[CONTACT_POINT_COUNT];
	public static RaycastHit2D[] RaycastHits = new RaycastHit2D[20];

	public static bool Initiated;
	public static bool StaticsInitiated;

	public static event Action DebugOnDrawGizmos;
	public UIInput UIInput;
	public UIInput NeutralInput;
	public bool CursorVisible;
	public Rewired.Player ActiveOverlayPlayer;
	public bool NextFramePauseOverlayActive;
	public bool PauseOverlayActive;
	public bool IsNavigatingBack;
	IState[] States;
	public static bool Paused;

	//
	//Initialization
	//

	void Awake() {
		PlayRoundSettings = new RoundSettings();
		// Static setup runs only for the first Game to wake, so later instances reuse the same
		// pools, assets and Steam callback; PlayRoundSettings above is still reset on every Awake.
		if (!StaticsInitiated) {
			StaticsInitiated = true;

			Game.Assets = this._assetsInspector;

			NintendoUtil.Init();
			IOUtil.Init();
			MSLib.Linq.FastLinq.Init(100, (a, b) => UnityEngine.Random.Range(a, b));

			UserSettings.Init();
			SaveData.Init();

			QuantumUtil.InitQuantum(_gameSettings);

			SteamManager.OnSteamInitialized += OnSteamInitialized;

			Transform prefabPool = new GameObject("Prefab Pool").transform;
			prefabPool.SetParent(transform);
			Pool = new PoolManager(prefabPool, Assets.PoolSizes);
			// Pooled sources are added to this GameObject, and one counts as free again only once
			// it has stopped playing.
			AudioSources = new Pool<AudioSource>(() => gameObject.AddComponent<AudioSource>(), s => !s.isPlaying, MAX_LEVEL_COUNT);

			WhiteTexture = new Texture2D(1, 1);
			WhiteTexture.SetPixel(0, 0, Color.white);

			Application.targetFrameRate = 400;
		}
	}

	IEnumerator Start() {
		if (!Initiated) {
			Initiated = true;

			UserSettings.ApplyAudioSettings();

			var tmpUserSettings = new List<UserSettingsOnly>();
			this.References.Camera.gameObject.AddComponent<AudioListener>();

			UIInput = new UIInput();
			NeutralInput = new UIInput();
			InputHandler.GetInput(ref UIInput, 0);
			InputHandler.GetInput(ref NeutralInput, 0);

			// Current is resolved from the main scene's root, so nothing below may run until that
			// scene reports loaded.
			while (!SceneManager.GetSceneByName(MainSceneName).isLoaded)
				yield return null;
			Scene scene = SceneManager.GetSceneByName(MainSceneName);
			Current = SceneUtil.GetComponentInRoot<Game>(scene);

			GameObject[] rootObjects = scene.GetRootGameObjects();

			foreach (var obj in rootObjects) {
				// The true argument includes inactive objects, so disabled settings components are
				// initialised too.
				obj.GetComponentsInChildren(true, tmpUserSettings);
				for (int i = 0; i < tmpUserSettings.Count; i++) {
					tmpUserSettings[i].Init();
				}
			}

			yield return null;
			Current.References.Init();

			// Collect States
			Current.States = InterfaceHelper.GetComponentsInChildren<IState>(rootObjects, true).ToArray();

			// Sort by Priority
			Array.Sort(Current.States, (a, b) => a.Priority.CompareTo(b.Priority));

			//Setup States
			for (int i = 0; i < States.Length; i++) {
				Current.States[i].Init();
			}

			// checkForChange is false so the start state is entered even if MainState already
			// holds the same value, and nothing is pushed onto the navigation stack.
			InternalChangeGameState(MainState, StartState, false, false);
		}
		yield return null;
	}

	void OnSteamInitialized() {
		string ipCountry = SteamUtils.GetIPCountry();
		Debug.Log("On Steam initialized country "+ipCountry);
		// For any of these four country codes from Steam, compared case-insensitively, Photon is
		// switched to the alternate server settings and name server.
		if (string.Equals(ipCountry, "cn", StringComparison.InvariantCultureIgnoreCase) ||
			string.Equals(ipCountry, "tw", StringComparison.InvariantCultureIgnoreCase) ||
			string.Equals(ipCountry, "mo", StringComparison.InvariantCultureIgnoreCase) ||
			string.Equals(ipCountry, "hk", StringComparison.InvariantCultureIgnoreCase)) {
			PhotonNetwork.PhotonServerSettings = Assets.ChinaServerSettings;
			NetworkingPeer.NameServerHost = "ns.photonengine.cn";
		}

	}

	//
	//Constant per-frame logic
	//

	unsafe void Update() {
		//Music
		MusicSystem.EntireUpdate(MenuMusic);

		InputSystem.SetPlatformJoysticLayoutForAllPlayersAndCategories();

		// Pausing the game itself should also pause input (to avoid triggereing buttons before unpausing the game)

		if (Paused == false) {
			InputHandler.GetInput(ref UIInput, Time.unscaledDeltaTime);
			InputHandler.GetInput(ref NeutralInput, Time.unscaledDeltaTime);

			NeutralInput.Neutralize();

			bool isInMenu = State == EGameState.CharacterSelection || State == EGameState.Play;
			bool isNonOverlayPlayState = false;
			Frame frame = Current.ActiveWorld?.QuantumGame?.Frames?.Current;
			if (frame != null) {
				RoundState roundState = frame.Global->Round.State;
				isNonOverlayPlayState = Current.MainState.State == EGameState.Play && (roundState == RoundState.AllPlayersReady ||
					roundState == RoundState.IntroTextActive ||
					roundState == RoundState.OutroActive);
			}

			// Worked case: in Play with the overlay closed and the round past its intro, isInMenu
			// is true and both other flags are false, so the cursor is hidden and locked unless
			// the user forces it visible.
			CursorVisible = (!isInMenu && UIInput.InputType != InputType.None) ||
				(isInMenu && (PauseOverlayActive || isNonOverlayPlayState) && UIInput.InputType != InputType.None);

			bool cursorLocked =  isInMenu && !PauseOverlayActive && !isNonOverlayPlayState;
			Cursor.visible = CursorVisible || UserSettings.ForceMouseCursorVisible;
			Cursor.lockState = cursorLocked && !UserSettings.ForceMouseCursorVisible ? CursorLockMode.Locked : CursorLockMode.None;

			if (UnityEngine.Input.GetKeyDown(KeyCode.V) && UserSettings.ExhibitionMode)
				ChangeMainGameState(EGameState.AttractionScreen);

			// The overlay flag is taken from the previous frame's request, so opening the overlay
			// mid-frame only affects which StateData updates from the next frame.
			PauseOverlayActive = NextFramePauseOverlayActive;

			Current.UpdateState(Current.MainState, UIInput);
			
			if (PauseOverlayActive) {
				InputHandler.GetInput(ref OverlayInput, ActiveOverlayPlayer, Time.unscaledDeltaTime, false);
				Current.UpdateState(Current.PauseState, OverlayInput);
			}
		}
	}

	void OnApplicationQuit() {
		// Switching to MainMenu first lets active states run their exit logic before the pools are
		// finalized.
		ChangeMainGameState(EGameState.MainMenu);
		Pool.Finalize(Assets.PoolSizes);
	}

	//
	//Handling State Updates and Changes
	// 
	public void UpdateState(StateData stateData, UIInput input) {
		stateData.StateUpdateIndex = 0;
		// A state change sets StateUpdateIndex to the active count, so the loop ends right after
		// the state that caused the change.
		while (stateData.StateUpdateIndex < stateData.ActiveStates.Count && !stateData.StateChanging) {
			stateData.ActiveStates[stateData.StateUpdateIndex].StateUpdate(input);
			stateData.StateUpdateIndex++;
		}
	}

	public void NavigateBack() {
		// Back navigation works on the pause history while the overlay is open, otherwise on the
		// main history.
		StateData stateData = Current.PauseOverlayActive ? Current.PauseState : Current.MainState;
		NavigateBack(stateData);
	}

	public void NavigateBack(StateData stateData) {
		if (stateData.NavigationStack.Count > 0) {
			EGameState newState = stateData.NavigationStack.Pop();
			// The flag is raised only for the duration of the change so state callbacks can tell a
			// back step from a forward one.
			IsNavigatingBack = true;
			InternalChangeGameState(stateData, newState, true, false);
			IsNavigatingBack = false;
		}
	}

	public void NavigateBack(StateData stateData, EGameState newState) {
		if (stateData.HasState(newState)) {
			EGameState poppedState;
			// Discards entries down to and including the most recent occurrence of newState; the
			// HasState check is what guards this loop.
			do {
				poppedState = stateData.NavigationStack.Pop();
			} while (newState != poppedState);
			IsNavigatingBack = true;
			InternalChangeGameState(stateData, newState, true, false);
			IsNavigatingBack = false;
		}
		else {
			Debug.LogError($"Failed to navigate back from {stateData.State} to {newState} currentStack {stateData.NavigationStack.ToDebugString()}");
		}
	}

	public static void ChangeGameState(EGameState newState) {
		StateData stateData = Current.PauseOverlayActive ? Current.PauseState : Current.MainState;
		Current.InternalChangeGameState(stateData, newState, true, true);
	}

	public static void ChangeMainGameState(EGameState newState) {
		Current.InternalChangeGameState(Current.MainState, newState, true, true);
	}

	public static void ChangeGameState(EGameState newState, StateData stateData) {
		Current.InternalChangeGameState(stateData, newState, true, true);
	}

	public void InternalChangeGameState(StateData stateData, EGameState newState, bool checkForChange, bool writeToNavigationStack) {
		Debug.Log($"Change gamestate from {stateData.State} to {newState}");

		// With checkForChange false the same state is re-entered, which re-runs StateChange on
		// every state still active.
		if (newState != stateData.State || !checkForChange) {
			if (stateData.StateChanging) {
				// A change requested from inside a callback is deferred and replayed after the
				// current one finishes.
				stateData.NextGameStates.Enqueue(newState);
				return;
			}

			stateData.StateChanging = true;
			EGameState lastGameState = stateData.State;
			// The new state is stored first so every exit, change and enter callback below sees it
			// as current.
			stateData.State = newState;

			// Remove inactive states
			List<IState> newActiveStates = new List<IState>();
			for (int i = 0; i < stateData.ActiveStates.Count; i++) {
				if (stateData.ActiveStates[i].IsActiveDuringState(newState, true)) {
					newActiveStates.Add(stateData.ActiveStates[i]);
					// Kept states after the one that triggered the change have not run this frame
					// yet, so they get their update now; the triggering state at StateUpdateIndex
					// is excluded.
					if (stateData.StateUpdateIndex < i) {
						stateData.ActiveStates[i].StateUpdate(UIInput);
					}
				}
				else {
					stateData.ActiveStates[i].StateExit(lastGameState, stateData.State);
				}
			}
			stateData.ActiveStates = newActiveStates;
			// Marks where kept states end so only newly entered states get the catch-up update
			// below.
			int updateUntil = stateData.ActiveStates.Count;

			// Add new active states
			for (int i = 0; i < States.Length; i++) {
				IState state = States[i];
				bool isCurrentlyActive = stateData.ActiveStates.Contains(state);
				// The current activity flag is passed so a state can decide differently depending
				// on whether it is already running.
				if (state.IsActiveDuringState(newState, isCurrentlyActive)) {
					if (isCurrentlyActive) {
						state.StateChange(lastGameState, stateData.State);
					}
					else {
						state.StateEnter(lastGameState, stateData.State);
						stateData.ActiveStates.Add(state);
					}
				}
			}

			// Update new states that were not updated in current loop
			for (int i = updateUntil; i < stateData.ActiveStates.Count; i++) {
				// Newly entered states get one update with NeutralInput, which Update neutralizes
				// each frame, rather than with the live UIInput.
				stateData.ActiveStates[i].StateUpdate(NeutralInput);
			}

			if (writeToNavigationStack) {
				// Only forward changes record the previous state; back navigation passes false so
				// it does not push.
				stateData.NavigationStack.Push(lastGameState);
			}

			// Setting the index to the list count ends the running UpdateState loop for this
			// frame.
			stateData.StateUpdateIndex = stateData.ActiveStates.Count;
			stateData.StateChanging = false;

			if (stateData.NextGameStates.Count > 0) {
				// Each queued change runs recursively and in turn dequeues the next, always with
				// change checking and history recording on, whatever flags the first request had.
				InternalChangeGameState(stateData, stateData.NextGameStates.Dequeue(), true, true);
			}
		}
	}

	public static bool IsPauseState(EGameState state) {
		// Groups the states treated as pause-menu states; None is included in this group.
		return state == EGameState.None ||
			state == EGameState.PauseMenu ||
			state == EGameState.CharacterSelectionPause ||
			state == EGameState.LevelSelectionPause ||
			state == EGameState.PauseResume ||
			state == EGameState.IngameSettings ||
			state == EGameState.IngameGraphicsSettings ||
			state == EGameState.IngameAudioSettings ||
			state == EGameState.IngameLanguageSelection ||
			state == EGameState.IngameHowToPlay;
	}

   
    public static void PlaySound(SoundEffectSetting soundSetting) {
        // The pool hands out a source that is not currently playing, or a new one.
        AudioSource tmpSource = AudioSources.Obtain();
        SoundUtil.Play(soundSetting, tmpSource);
    }

    public static void PlaySound(AudioClip clip, float volume) {
		AudioSource tmpSource = AudioSources.Obtain();
		tmpSource.clip = clip;
		tmpSource.volume = volume;
		// A reused source keeps whatever pitch and group it had last, so both are reset before
		// playing.
		tmpSource.pitch = 1;
		tmpSource.outputAudioMixerGroup = Assets.AudioSettings.SoundeffectGroup;
		tmpSource.Play();
	}

	public static void PlaySound(AudioClip clip, float volume, AudioMixerGroup group) {
		AudioSource tmpSource = AudioSources.Obtain();
		tmpSource.clip = clip;
		tmpSource.volume = volume;
		tmpSource.pitch = 1;
		tmpSource.outputAudioMixerGroup = group;
		tmpSource.Play();
	}
}
