/*
 * Adds replay, diagnostic and seasonal UI to the main scene. This covers a replay recorder, a
 * camera aspect component, a replay selection list and the replay player with its timeline and
 * controls. It also adds a persistent Quantum replay object, stats and log overlays, and seasonal
 * decorations. Build reads MainSceneReferences and its Camera from root, so both must already
 * exist, and it stores the replay state back into those references. The replay state is created
 * before its controls because each control listener is bound directly to one of its methods.
 */
using DepricatedRetimed;
using Quantum.Retimed.Assets;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class ReplayScreens
{
	public static void Build(Transform root, Transform canvas)
	{
		MainSceneReferences references = root.GetComponent<MainSceneReferences>();
		root.gameObject.AddComponent<ReplayRecorder>();
		references.Camera.gameObject.AddComponent<CameraAspectRatio>();

		ReplaySelection selection = Child(canvas, "ReplaySelection").AddComponent<ReplaySelection>();
		selection.Canvas = Child(selection.transform, "Canvas", false).AddComponent<Canvas>();
		selection.Root = Child(selection.Canvas.transform, "Replays").AddComponent<VerticalLayoutGroup>().transform;
		// Back returns through the game's navigation instead of to a fixed state.
		selection.BackButton = Button(selection.Canvas.transform, "Menu/Back", () => Game.Current.NavigateBack());
		selection.SelectionButtonPrefab = Engine.Prefab(() =>
		{
			// Each prefab button is built under a new, empty "ReplayButtons" holder. Element reads
			// that holder's child count of 0, so every prefab starts at y 300.
			UIButton button = Element<UIButton>(new GameObject("ReplayButtons").transform, "Replay");
			ReplaySelectionButton replayButton = button.gameObject.AddComponent<ReplaySelectionButton>();
			replayButton.Button = button;
			replayButton.Image = Child(button.transform, "Image").AddComponent<RawImage>();
			replayButton.Duration = Child(button.transform, "Duration").AddComponent<TextMeshProUGUI>();
			replayButton.DurationBackground = Child(button.transform, "DurationBackground").AddComponent<TextMeshProUGUI>();
			replayButton.Date = Child(button.transform, "Date").AddComponent<TextMeshProUGUI>();
			return replayButton;
		});

		ReplayState replay = Child(root, "Replay").AddComponent<ReplayState>();
		references.Replay = replay;
		replay.MaxNumberOfReplays = 10;
		replay.GifFramesPerSecond = 10;
		replay.GifDuration = 1;
		replay.GifWidth = 160;
		replay.GifHeight = 90;
		replay.Canvas = Child(canvas, "ReplayCanvas", false).AddComponent<Canvas>();
		replay.ReplayUIRoot = Child(replay.Canvas.transform, "ReplayUI");
		replay.Heatmap = Child(replay.Canvas.transform, "Heatmap").AddComponent<RawImage>();
		replay.GifGenerationHeader = Child(replay.Canvas.transform, "GifHeader").AddComponent<Text>();
		replay.GifGenerationPercentage = Child(replay.Canvas.transform, "GifPercentage").AddComponent<Text>();
		replay.Timeline = Child(replay.ReplayUIRoot.transform, "Timeline").AddComponent<Slider>();
		// Every timeline slider change passes the new slider value to TrySettingNewReplayPosition.
		replay.Timeline.onValueChanged.AddListener(replay.TrySettingNewReplayPosition);
		Transform controls = Panel(replay.ReplayUIRoot.transform, "Controls", EGameState.Replay).transform;
		UIButton play = Button(controls, "Replay/Play", replay.TogglePlay);
		// The play and pause icons are both children of the single play button, which is bound to
		// TogglePlay.
		replay.PlayIcon = Child(play.transform, "PlayIcon");
		replay.PauseIcon = Child(play.transform, "PauseIcon");
		Button(controls, "Replay/PreviousFrame", replay.JumpToPreviouseFrame);
		Button(controls, "Replay/NextFrame", replay.JumpToNextFrame);
		Button(controls, "Replay/Gif", replay.StartGifRecording);
		Button(controls, "Replay/Screenshot", replay.TakeScreenshot);
		Button(controls, "Replay/IngameUI", replay.ToggleIngameUI);

		GameObject quantumReplay = new GameObject("QuantumReplay");
		quantumReplay.AddComponent<QuantumReplayState>().ReplaySpeed = 1;
		// The Quantum replay object is created outside the scene hierarchy and marked
		// DontDestroyOnLoad, so it survives later scene loads.
		Object.DontDestroyOnLoad(quantumReplay);

		StatsOverlay stats = Child(canvas, "StatsOverlay", false).AddComponent<StatsOverlay>();
		// The stats overlay, created inactive, lists play, pause menu, pause resume and replay as
		// its active states, with an update interval of 0.5.
		stats.ActiveStates = new[] { EGameState.Play, EGameState.PauseMenu, EGameState.PauseResume, EGameState.Replay };
		stats.UpdateInterval = 0.5f;
		stats.Canvas = stats.gameObject.AddComponent<Canvas>();
		stats.FPSRoot = Child(stats.transform, "FPS");
		stats.FPS = Text(stats.FPSRoot.transform, "");
		stats.NetworkPingRoot = Child(stats.transform, "Ping");
		stats.NetworkPing = Text(stats.NetworkPingRoot.transform, "");

		LogOverlay log = Child(canvas, "LogOverlay").AddComponent<LogOverlay>();
		log.Canvas = log.gameObject.AddComponent<Canvas>();
		log.Console = Child(log.transform, "Console").AddComponent<ScrollRect>();
		log.ConsoleText = Child(log.Console.transform, "Text").AddComponent<Text>();
		log.VerticalScrollbar = Child(log.Console.transform, "Scrollbar").AddComponent<Scrollbar>();

		Transform seasonal = Child(canvas, "Seasonal").transform;
		// Two decorations are each tied to one season, and the mascot's skin is chosen per season
		// from the two named skins below.
		Child(seasonal, "Christmas").AddComponent<EnableDuringSeason>().Season = Season.Named_Christmas;
		Child(seasonal, "Halloween").AddComponent<EnableDuringSeason>().Season = Season.Named_Halloween;
		SkeletonAnimation skeleton = Child(seasonal, "Mascot").AddComponent<SkeletonAnimation>();
		// Asset only creates an empty, named SkeletonDataAsset instance.
		skeleton.skeletonDataAsset = Asset<SkeletonDataAsset>("Mascot SkeletonData");
		skeleton.gameObject.AddComponent<SeasonDependentSkin>().SkinSettings = new[]
		{
			new SeasonDependentSkin.SeasonSkin { Season = Season.Named_Christmas, SkinName = "christmas" },
			new SeasonDependentSkin.SeasonSkin { Season = Season.Named_Halloween, SkinName = "halloween" }
		};
	}
}
