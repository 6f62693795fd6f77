/*
 * Plays real rounds and checks what they leave behind: the replay list and viewer, GIF and
 * screenshot output, the exported Quantum replay opened by QuantumReplayState, and the overlays,
 * seasons and heat map. Boot runs before every test and Reset after it. StartRound adds one local
 * player on device 4 in versus mode and runs 240 frames. PlayRound then holds D for 30 frames and
 * returns to the main menu, after which the replay files are on disk. Newest picks the most
 * recently written file that matches a pattern, so output files are found by write time, not by
 * name.
 */
using System;
using System.IO;
using System.Linq;
using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class ReplayViewerTests : IDisposable
	{
		public ReplayViewerTests() => GameRun.Boot();

		public void Dispose() => GameRun.Reset();

		/// <summary>
		/// Last() throws if no file matches the pattern.
		/// </summary>
		static string Newest(string directory, string pattern) => new DirectoryInfo(directory).GetFiles(pattern).OrderBy(f => f.LastWriteTimeUtc).Last().FullName;

		static void StartRound()
		{
			Game.Current.LocalPlayers.Add(new PlayerStartSetting { DeviceIndex = 4, BaseSkinID = 2, SubSkinID = 1, ColorID = 3, TeamID = 0 });
			Game.Current.PlayRoundSettings.LevelMode = LevelMode.Versus;
			Game.ChangeMainGameState(EGameState.Play);
			GameRun.Frames(240);
		}

		static void PlayRound()
		{
			StartRound();
			UnityEngine.Input.SetKeyHeld(KeyCode.D, true);
			GameRun.Frames(30);
			UnityEngine.Input.SetKeyHeld(KeyCode.D, false);
			Game.ChangeMainGameState(EGameState.MainMenu);
			GameRun.Frames(5);
		}

		[Fact]
		public unsafe void APlayedRoundIsListedAndPlayedWithGifAndScreenshot()
		{
			PlayRound();
			ReplayState replay = Game.Current.References.Replay;
			string path = replay.Replays[0].Path;
			// The first listed replay is the file written most recently, so the list puts the
			// newest replay first.
			Assert.Equal(Newest(FileLocations.ReplayDirectory, "*.rp"), Path.GetFullPath(path));

			Game.ChangeGameState(EGameState.ReplaySelection);
			GameRun.Frames(10);
			Assert.Equal(EGameState.ReplaySelection, Game.Current.State);
			// The selection screen shows one row per replay, up to 6 rows.
			Assert.Equal(Math.Min(replay.Replays.Count, 6), GameRun.Find<ReplaySelection>().Root.childCount);
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(300);
			Assert.Equal(EGameState.Replay, Game.Current.State);
			Assert.Equal(0, replay.SelectedReplay);
			// After 300 frames the replay is past frame 300 and the player entity exists, so
			// playback started without input, and the play icon is hidden.
			Frame f = replay.Level.World.QuantumGame.Frames.Current;
			Assert.True(f.Number > 300);
			Assert.True(f.GetPlayer(0)->EntityRef != EntityRef.None);
			Assert.False(replay.PlayIcon.activeSelf);

			int last = replay.Level.ReplayFile.InputHistory.Last().Tick;
			// The timeline maps linearly onto the last input tick with integer division. With a
			// last tick of 400, a value of 0.25 gives verified frame 100 and 0.75 gives frame 300.
			replay.Timeline.value = 0.25f;
			Assert.Equal(last / 4, replay.Level.World.QuantumGame.Frames.Verified.Number);
			replay.Timeline.value = 0.75f;
			Assert.Equal(last * 3 / 4, replay.Level.World.QuantumGame.Frames.Verified.Number);
			// Pausing first makes the single-frame steps measurable. One step forward gives shown
			// + 1, and two steps back give shown − 1.
			replay.TogglePlay();
			GameRun.Frames(2);
			int shown = replay.Level.World.QuantumGame.Frames.Verified.Number;
			replay.JumpToNextFrame();
			Assert.Equal(shown + 1, replay.Level.World.QuantumGame.Frames.Verified.Number);
			replay.JumpToPreviouseFrame();
			replay.JumpToPreviouseFrame();
			GameRun.Frames(5);
			Assert.Equal(shown - 1, replay.Level.World.QuantumGame.Frames.Verified.Number);

			replay.StartGifRecording();
			GameRun.Frames(120);
			Assert.Equal(ReplayState.State.Play, replay.CurrentState);
			string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			string gif = Newest(Path.Combine(documents, "Retimed/GIFs"), "*.gif");
			// The GIF is written 160 pixels wide and the screenshot 3840 pixels wide. Each is
			// found as the newest file in its Documents folder and deleted at the end.
			Assert.Equal(160, SixLabors.ImageSharp.Image.Identify(gif).Width);
			replay.TakeScreenshot();
			string png = Newest(Path.Combine(documents, "Retimed"), "*.png");
			Assert.Equal(3840, SixLabors.ImageSharp.Image.Identify(png).Width);

			GameRun.Press(KeyCode.Escape);
			GameRun.Frames(5);
			Assert.Equal(EGameState.ReplaySelection, Game.Current.State);
			// Escape returns to the selection screen and removes the replay level.
			Assert.Null(replay.Level);
			Assert.Equal(0, Engine.ExceptionCount);
			File.Delete(gif);
			File.Delete(png);
		}

		[Fact]
		public unsafe void TheExportedQuantumReplayIsOpenedByQuantumReplayState()
		{
			PlayRound();
			QuantumReplayState state = UnityEngine.Object.FindObjectOfType<QuantumReplayState>();
			// Opens the newest exported JSON replay, not the .rp file that the other test reads.
			state.ReplayFilePath = Newest(FileLocations.ReplayDirectory, "Replay*.json");
			// StateEnter, StateUpdate and StateExit are called by hand in that order, so the level
			// is loaded before the frame jump.
			state.StateEnter(EGameState.MainMenu, EGameState.Replay);
			GameRun.Frames(2);
			state.StateUpdate(Game.Current.UIInput);
			// The replay length equals the tick of the last recorded input.
			Assert.Equal(state.Level.ReplayFile.InputHistory.Last().Tick, state.Level.ReplayFile.Length);
			state.InternalJumpToFrame(200);
			Assert.Equal(200, state.CurrentFrame());
			Assert.True(state.Level.World.QuantumGame.Frames.Current.GetPlayer(0)->EntityRef != EntityRef.None);
			state.StateExit(EGameState.Replay, EGameState.MainMenu);
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void OverlaysDisplayAndSeasonsFollowTheirDates()
		{
			UserSettings.ShowFPS = true;
			StartRound();
			StatsOverlay stats = GameRun.Find<StatsOverlay>();
			Assert.True(stats.FPSRoot.activeSelf);
			Assert.StartsWith("FPS:", stats.FPS.TMPText.text);
			Assert.False(stats.NetworkPingRoot.activeSelf);
			Assert.NotNull(DepricatedRetimed.LogOverlay.Instance);
			Assert.Equal(2.4f, OwnCanvasScaler.GlobalScaleFactor, 3);
			UserSettings.ShowFPS = false;

			// Season ranges are checked by day and month, and Date takes the day first.
			Assert.True(SeasonSettings.Seasons[1].Range.IsInRange(new SeasonSettings.Date(31, 10)));
			Assert.False(SeasonSettings.Seasons[1].Range.IsInRange(new SeasonSettings.Date(30, 1)));
			Assert.True(SeasonSettings.Seasons[0].Range.IsInRange(new SeasonSettings.Date(2, 1)));
			// Whether the season-only object is active, and which menu track is loaded, depends on
			// today's date, so the expected values are worked out from CurrentSeason.
			bool christmas = SeasonSettings.CurrentSeason == Season.Named_Christmas;
			Assert.Equal(christmas, GameRun.Find<EnableDuringSeason>().gameObject.activeSelf);
			Assert.Equal(christmas ? "_christmasMainMenuTrack" : "_defaultMainMenuTrack", Game.Assets.AudioSettings.MainMenuTrack.name);

			PositionSample[] samples = { new PositionSample { Position = new Vector2(2, 2), Interval = 1 } };
			// One sample at (2, 2), inside 4 × 4 bounds centred on the origin, heats pixel (12,
			// 12) towards that corner, while pixel (0, 0) stays blue.
			Texture2D heatmap = Heatmap.GenerateHeatMap(samples, 2, 0.5f, 16, new Bounds(Vector3.zero, new Vector3(4, 4, 0)));
			Assert.Equal(Color.blue, heatmap.GetPixel(0, 0));
			Assert.NotEqual(Color.blue, heatmap.GetPixel(12, 12));
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
