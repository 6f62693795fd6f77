using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class GameStateTests : IDisposable
	{
		Startscreen _start;
		RoundModeSelectionState _roundMode;
		AttractionScreen _attraction;
		AutoReset _autoReset;

		public GameStateTests()
		{
			ResetStatics();
			SceneManager.RegisterScene("Main", BuildMainScene);
			SceneManager.LoadScene("Main");
			for (int i = 0; i < 3; i++)
				Engine.RunFrame(0.02f);
			Assert.Equal(0, Engine.ExceptionCount);
			UserSettings.ExhibitionMode = true;
		}

		public void Dispose()
		{
			ResetStatics();
			UserSettings.ExhibitionMode = false;
		}

		static void ResetStatics()
		{
			Engine.Reset();
			Game.Current = null;
			Game.Assets = null;
			Game.Initiated = Game.StaticsInitiated = false;
			LoadMainScene.BootstrapSceneActive = false;
		}

		void BuildMainScene()
		{
			GameObject root = new GameObject("Game");
			Game game = root.AddComponent<Game>();
			AssetsReferences assets = ScriptableObject.CreateInstance<AssetsReferences>();
			assets.PoolSizes = ScriptableObject.CreateInstance<PoolSizes>();
			assets.PoolSizes.Components = new int[0];
			assets.LevelSettings = ScriptableObject.CreateInstance<LevelSettings>();
			assets.LevelSettings.Levels = new[] { new LevelInfo { GUID = "level" } };
			assets.AudioSettings = ScriptableObject.CreateInstance<SoundEffectSettings>();
			GameSettingsScriptableObject settings = ScriptableObject.CreateInstance<GameSettingsScriptableObject>();
			foreach (FieldInfo field in typeof(GameSettingsScriptableObject).GetFields())
			{
				if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType))
					field.SetValue(settings, ScriptableObject.CreateInstance(field.FieldType));
				else if (field.FieldType.IsArray)
					field.SetValue(settings, Array.CreateInstance(field.FieldType.GetElementType(), 0));
			}
			SetPrivate(game, "_assetsInspector", assets);
			SetPrivate(game, "_gameSettings", settings);
			game.References = root.AddComponent<MainSceneReferences>();
			game.References.Camera = new GameObject("Camera").AddComponent<Camera>();
			_start = AddScreen<Startscreen>(root);
			_roundMode = AddScreen<RoundModeSelectionState>(root);
			_roundMode.SinglePlayerButtons = new GameObject[0];
			_attraction = AddScreen<AttractionScreen>(root);
			_autoReset = AddScreen<AutoReset>(root);
			_autoReset.ResetMessage = new GameObject("ResetMessage");
			_autoReset.MaxInactiveDurationToReset = 5f;
		}

		static void SetPrivate(object target, string name, object value) =>
			target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);

		static T AddScreen<T>(GameObject root) where T : Component
		{
			GameObject screen = new GameObject(typeof(T).Name);
			screen.transform.SetParent(root.transform);
			screen.SetActive(false);
			return screen.AddComponent<T>();
		}

		static StateData Main => Game.Current.MainState;

		[Fact]
		public void StartEntersTheStartScreenAndAConfirmPressLeavesItForTheMainMenu()
		{
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.True(_start.gameObject.activeSelf);
			Assert.False(_roundMode.gameObject.activeSelf);
			Assert.Empty(Main.NavigationStack);

			UnityEngine.Input.PressKey(KeyCode.Return);
			Engine.RunFrame(0.02f);

			Assert.Equal(EGameState.MainMenu, Game.Current.State);
			Assert.False(_start.gameObject.activeSelf);
			Assert.Equal(new[] { EGameState.StartScreen }, Main.NavigationStack);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void ChangesSwapTheActiveScreensAndNavigateBackWalksTheStack()
		{
			Game.ChangeMainGameState(EGameState.RoundModeSelection);
			Assert.False(_start.gameObject.activeSelf);
			Assert.True(_roundMode.gameObject.activeSelf);

			Game.ChangeMainGameState(EGameState.AttractionScreen);
			Assert.False(_roundMode.gameObject.activeSelf);
			Assert.True(_attraction.gameObject.activeSelf);
			Assert.Equal(new[] { EGameState.StartScreen, EGameState.RoundModeSelection }, Main.NavigationStack);

			Game.Current.NavigateBack();
			Assert.Equal(EGameState.RoundModeSelection, Game.Current.State);
			Assert.True(_roundMode.gameObject.activeSelf);
			Assert.False(_attraction.gameObject.activeSelf);
			Assert.Equal(new[] { EGameState.StartScreen }, Main.NavigationStack);

			Game.ChangeMainGameState(EGameState.AttractionScreen);
			Game.Current.NavigateBack(Main, EGameState.StartScreen);
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.True(_start.gameObject.activeSelf);
			Assert.False(_attraction.gameObject.activeSelf);
			Assert.Empty(Main.NavigationStack);
		}

		[Fact]
		public void AChangeRequestedWhileChangingIsQueuedAndAppliedAfterwards()
		{
			Game.ChangeMainGameState(EGameState.PauseResume);
			Engine.RunFrame(20f);
			Assert.Equal(EGameState.PauseResume, Game.Current.State);

			// AutoReset is entered by this change, sees the idle time and asks for the start screen mid-change.
			Game.ChangeMainGameState(EGameState.RoundModeSelection);

			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.Equal(new[] { EGameState.StartScreen, EGameState.PauseResume, EGameState.RoundModeSelection }, Main.NavigationStack);
			Assert.Empty(Main.NextGameStates);
			Assert.False(Main.StateChanging);
			Assert.True(_start.gameObject.activeSelf);
			Assert.False(_roundMode.gameObject.activeSelf);
			Assert.Contains(_start, Main.ActiveStates);
			Assert.DoesNotContain(_roundMode, Main.ActiveStates);
		}

		[Fact]
		public void WithThePauseOverlayActiveChangesGoToThePauseState()
		{
			Game.Current.NextFramePauseOverlayActive = true;
			Engine.RunFrame(0.02f);

			Game.ChangeGameState(EGameState.RoundModeSelection);
			Assert.Equal(EGameState.RoundModeSelection, Game.Current.PauseState.State);
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
			Assert.True(_roundMode.gameObject.activeSelf);
			Assert.True(_start.gameObject.activeSelf);
			Assert.Empty(Main.NavigationStack);

			Game.Current.NavigateBack();
			Assert.Equal(EGameState.None, Game.Current.PauseState.State);
			Assert.False(_roundMode.gameObject.activeSelf);
			Assert.Equal(EGameState.StartScreen, Game.Current.State);
		}
	}
}
