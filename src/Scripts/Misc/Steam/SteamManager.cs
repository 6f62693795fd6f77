/*
 * Singleton MonoBehaviour that owns the Steamworks API lifetime: Awake initializes it, Update
 * pumps its callbacks each frame and OnDestroy shuts it down. Reading Initialized creates the
 * object on demand, and a duplicate destroys itself, so only the first instance survives scene
 * loads.
 */
using System;
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour {
	public static event Action OnSteamInitialized;

	private static SteamManager s_instance;
	private bool m_bInitialized;

	private static SteamManager Instance {
		get {
			if (s_instance == null) {
				// AddComponent runs Awake at once, which assigns s_instance before the getter
				// returns.
				new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return s_instance;
		}
	}

	public static bool Initialized => Instance.m_bInitialized;

	private void Awake() {
		if (s_instance != null && s_instance != this) {
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);

		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized) {
			Debug.LogWarning("[Steamworks.NET] SteamAPI_Init() failed. Steam is not running or not logged in.");
			return;
		}
		// Subscribers are told only after a successful init.
		OnSteamInitialized?.Invoke();
	}

	private void Update() {
		if (m_bInitialized) {
			SteamAPI.RunCallbacks();
		}
	}

	private void OnDestroy() {
		if (s_instance != this) {
			return;
		}
		s_instance = null;
		if (m_bInitialized) {
			SteamAPI.Shutdown();
			m_bInitialized = false;
		}
	}
}
