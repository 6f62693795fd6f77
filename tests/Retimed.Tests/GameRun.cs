using System;
using System.Reflection;
using Quantum.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Retimed.Tests
{
	// Boots the game's own scenes as the start does and drives the frame loop by key presses; a reset leaves nothing
	// of the last game behind (as a new process would), Photon callbacks and the Quantum asset database included.
	static class GameRun
	{
		public const float FRAME = 1f / 60f;

		public static void Boot(bool toMainMenu = true)
		{
			// Resets first, so booting twice in one process starts from nothing.
			Reset();
			ProjectScenes.Register();
			SceneManager.LoadScene(ProjectScenes.Bootstrap);
			Frames(10);
			if (toMainMenu)
			{
				Press(KeyCode.Return);
				Frames(15);
				Assert.Equal(EGameState.MainMenu, Game.Current.State);
			}
		}

		public static void Reset()
		{
			Engine.Reset();
			// A disconnect needs frames to finish, and the engine is reset again so those frames
			// leave nothing behind.
			if (PhotonNetwork.connectionState != ConnectionState.Disconnected)
			{
				PhotonNetwork.Disconnect();
				Frames(2);
				Engine.Reset();
			}
			// Clears every static delegate on PhotonCallbacks, so handlers registered by the last
			// game are not called in the next one.
			foreach (FieldInfo field in typeof(PhotonCallbacks).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					field.SetValue(null, null);
			// Clearing this private flag makes the Quantum asset database initialise again on the
			// next boot.
			typeof(Quantum.UnityDB).GetField("_initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			Game.Current = null;
			Game.Assets = null;
			Game.Initiated = Game.StaticsInitiated = false;
			LoadMainScene.BootstrapSceneActive = false;
		}

		public static void Frames(int count, float deltaTime = FRAME)
		{
			for (int i = 0; i < count; i++)
				Engine.RunFrame(deltaTime);
		}

		public static void Press(params KeyCode[] keys)
		{
			foreach (KeyCode key in keys)
			{
				UnityEngine.Input.PressKey(key);
				// Each key gets its own two frames, so a list of keys is pressed one after
				// another, never together.
				Frames(2);
			}
		}

		public static T Find<T>() where T : Component => Game.Current.GetComponentInChildren<T>(true);
	}
}
