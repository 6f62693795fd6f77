/*
 * Finds saved replays on startup and plays a chosen one with pause, seek, frame stepping,
 * screenshots and GIF capture. Init allocates the GIF frame buffers and builds the replay list,
 * which is sorted newest first and capped. StateEnter opens the selected replay and creates a
 * Level from it. StateUpdate applies pending CurrentState→NextState changes once. It then records
 * GIF frames, steps the GIF encoder one frame per call, or updates normal playback and the
 * timeline. StateExit closes the reader and destroys the level.
 */
using DepricatedRetimed;
using Gif.Components;
using Quantum.Retimed.Util;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ReplayState : MonoBehaviour, IState {
  public enum State {
    Play,
    Pause,
    GifRecording,
    GifSaving
  }

  #region Replays

  public struct ReplayInfo {
    public string Path;
    public ReplayHeader Header;
  }

  public List<ReplayInfo> Replays = new List<ReplayInfo>();
  public int MaxNumberOfReplays;

  #endregion

  public Level Level;

  #region UI

  [Header("UI")]
  public Canvas Canvas;
  public GameObject ReplayUIRoot;
  public GameObject PlayIcon;
  public GameObject PauseIcon;
  public Slider Timeline;

  #endregion

  #region Heatmap

  [Header("Heatmap")]
  public bool ShowHeatmap;
  public RawImage Heatmap;
  public int MaskSize;
  public float clippingPercentage;
  public float Size;

  #endregion

  #region GifCapture

  [Header("GifCapture")]
  public int GifFramesPerSecond;
  public int GifWidth;
  public int GifHeight;
  public float GifDuration;
  public float GifRecordingStart;
  public Text GifGenerationHeader;
  public Text GifGenerationPercentage;
  public Texture2D[] GifImages;
  public RenderTexture GifRenderTexture;
  public int GifRecordingIndex;
  public IEnumerator GifSaving;

  #endregion

  public State CurrentState, NextState;
  public bool HideIngameUI;
  public bool HideReplayUI;

  public int SelectedReplay;
  public ReplayReader ReplayReader;

  public int Priority => 50;

  public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return state == EGameState.Replay; }

  public void Init() {
    // For example, 20 frames per second over 3 seconds gives 60 textures. These are reused for
    // every recording.
    var gifImageCount = Mathf.RoundToInt(GifFramesPerSecond * GifDuration);
    GifImages = new Texture2D[gifImageCount];
    for (var i = 0; i < gifImageCount; i++) {
      GifImages[i] = new Texture2D(GifWidth, GifHeight);
    }
    GifRenderTexture = new RenderTexture(GifWidth, GifHeight, 24);

    Replays.Clear();
    try {
      var replayFolderPath = FileLocations.ReplayDirectory;
      if (IOUtil.DirectoryExists(replayFolderPath)) {
        var replayFilePaths = IOUtil.GetFiles(replayFolderPath, ".rp");
        var runningVersion = new System.Version(Application.version);
        for (var i = 0; i < replayFilePaths.Length; i++) {
          var deleteReplay = true;
          // A replay is kept only when its header can be read and its version equals the running
          // application version. Every other file is deleted unless the user chose to preserve
          // replays.
          if (ReplayHeader.TryRead(replayFilePaths[i], out var meta) && meta.Version.CompareTo(runningVersion) == 0) {
            Replays.Add(new ReplayInfo { Path = replayFilePaths[i], Header = meta });
            deleteReplay = false;
          }
          if (deleteReplay && !UserSettings.PreserveReplays && IOUtil.TryDelete(replayFilePaths[i])) {
            Debug.LogFormat("DeleteReplay {0}", replayFilePaths[i]);
          }
        }

        // Sorts by creation time in descending order, so trimming from the end drops the oldest
        // replays.
        Replays.Sort((a, b) => b.Header.CreationTime.CompareTo(a.Header.CreationTime));
        RemoveEcessReplays(MaxNumberOfReplays);
      }
    } catch (System.Exception e) {
      Debug.LogError("ERROR: Reading Replay metas failed");
      Debug.LogException(e);
    }
  }

  public void StateEnter(EGameState previousState, EGameState currentState) {
    RoundSettings roundSettings = new RoundSettings();
    if (!ReplayReader.OpenReplayStream(Replays[SelectedReplay].Path, ref roundSettings)) {
      Debug.LogError("Replaystream creation failed");
      Game.ChangeMainGameState(EGameState.MainMenu);
      return;
    }
    HideReplayUI = false;
    ReplayUIRoot.SetActive(!HideReplayUI);

    // The reader is taken from the round settings that the open call filled in. Later calls such
    // as frame stepping and timeline updates use it.
    this.ReplayReader = roundSettings.ReplayReader;
    var replayFile = ReplayRecorder.Load(ReplayReader, roundSettings);
    Level = Level.CreateLevel(replayFile.RuntimeConfig.RoundSettings, Game.Current.References.Camera, replayFile);
  }

  public void StateUpdate(UIInput uiInput) {
    if (uiInput.AbortDown) {
      Game.Current.NavigateBack();
      return;
    }

    if (Input.GetKeyDown(KeyCode.F6)) {
      HideReplayUI = !HideReplayUI;
      ReplayUIRoot.SetActive(!HideReplayUI);
    }

    // Entry actions run only once per change. The button handlers just set NextState.
    if (NextState != CurrentState) {
      switch (NextState) {
        case State.Play:
          Level.World.UnPause();
          break;
        case State.Pause:
          Level.World.Pause();
          break;
        case State.GifRecording:
          Level.World.UnPause();
          ReplayUIRoot.SetActive(false);
          GifRecordingIndex = 0;
          GifRecordingStart = Level.World.CurrentTime;
          break;
        case State.GifSaving:
          GifSaving = SaveGif(GifImages);
          break;
      }
      CurrentState = NextState;
    }

    if (CurrentState == State.GifRecording) {
      if (GifRecordingIndex >= GifImages.Length) {
        NextState = State.GifSaving;
        return;
      }

      // Each frame covers an equal slice of replay time. At 20 fps with index 3 and start 10.0,
      // the slice runs from 10.15 to 10.2.
      var frameStart = GifRecordingStart + GifRecordingIndex / ((float)GifFramesPerSecond);
      var frameEnd = frameStart + 1f / (float)GifFramesPerSecond;
      // World time is clamped to the end of the slice, so one Level.Update cannot skip past a
      // frame.
      if (Level.World.CurrentTime > frameEnd) {
        Level.World.CurrentTime = frameEnd;
      }
      Level.Update(uiInput);
      // A frame is captured once time passes the slice start. A call that doesn't get there tries
      // the same index again.
      if (Level.World.CurrentTime > frameStart) {
        ScreenshotUtil.GetScreenshotTexture(ref GifImages[GifRecordingIndex], ref GifRenderTexture, GifWidth, GifHeight, Camera.main);
        GifRecordingIndex++;
      }
    } else if (CurrentState == State.GifSaving) {
      // The encoder coroutine is stepped by hand, one frame per update, until it finishes.
      if (!GifSaving.MoveNext()) {
        NextState = State.Play;
      }
    } else {
      // The canvas stays hidden while the level has no world, and a missing world counts as
      // paused.
      var isWorldNull = Level.World == null;
      Canvas.gameObject.SetActive(!isWorldNull);
      Level.Update(uiInput);
      var replayIsPaused = isWorldNull || Level.World.Paused;
      PlayIcon.SetActive(replayIsPaused);
      PauseIcon.SetActive(!replayIsPaused);

      Heatmap.enabled = ShowHeatmap;

      if (!replayIsPaused) {
        // The slider shows progress as a fraction of the replay's duration: 30 s into a 120 s
        // replay gives 0.25.
        var timelineValue = isWorldNull ? 0 : (Level.World.CurrentTime / ReplayReader.Header.Duration);
        // This flag makes TrySettingNewReplayPosition ignore calls made while the slider is moved
        // by code, so playback doesn't seek to itself.
        _ignoreReplayPositionChange = true;
        Timeline.value = timelineValue;
        _ignoreReplayPositionChange = false;
      }
    }
  }

  bool _ignoreReplayPositionChange = false;

  /// <summary>
  /// Encodes the captured frames into memory and writes them as a GIF with a unique name under the
  /// user's Documents folder. The world stays paused during encoding and resumes when done. The
  /// progress text is shown before each yield, so with 60 frames it reaches 99% on the last frame.
  /// </summary>
  IEnumerator SaveGif(Texture2D[] images) {
    Level.World.Pause();
    using (var stream = new MemoryStream()) {
      AnimatedGifEncoder e = new AnimatedGifEncoder();
      e.Start(stream);
      e.SetFrameRate(GifFramesPerSecond);
      e.SetRepeat(0);
      // The first image also sets up the encoder's pixel space before any frame is added.
      e.InitPixelSpace(GetRawPixels(images[0]));
      GifGenerationHeader.enabled = true;
      GifGenerationPercentage.enabled = true;
      for (var i = 0; i < images.Length; i++) {
        var image = images[i];
        AddFrame(e, image);
        var percentage = Mathf.CeilToInt((float)i / images.Length * 100);
        GifGenerationPercentage.text = percentage + "%";
        yield return null;
      }
      e.Finish();

      var destDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Retimed/GIFs");
      string path = IOUtil.CreateUniquePath(destDir, "Retimed", true, ".gif");
      File.WriteAllBytes(path, stream.ToArray());
    }

    // Once saving ends, the progress texts are hidden and the replay UI comes back unless the user
    // has hidden it.
    Resources.UnloadUnusedAssets();
    GifGenerationHeader.enabled = false;
    GifGenerationPercentage.enabled = false;
    ReplayUIRoot.SetActive(!HideReplayUI);
    Level.World.UnPause();
  }

  private static void AddFrame(AnimatedGifEncoder encoder, Texture2D image) {
    var width = image.width;
    var height = image.height;
    var rawPixel = GetRawPixels(image);
    encoder.AddFrame(width, height, rawPixel);
  }

  /// <summary>
  /// Converts a texture into packed RGB bytes and drops alpha. Unity's pixel rows run from the
  /// bottom up, so reading y from the top down writes the top row first. A 4×2 image gives 24
  /// bytes.
  /// </summary>
  private static byte[] GetRawPixels(Texture2D image) {
    var width = image.width;
    var height = image.height;
    var raw = image.GetPixels32();
    var rawPixel = new byte[raw.Length * 3];
    var index = 0;
    for (var y = height - 1; y >= 0; y--) {
      var indexY = y * width;
      for (var x = 0; x < width; x++) {
        var pixel = raw[indexY + x];
        rawPixel[index++] = pixel.r;
        rawPixel[index++] = pixel.g;
        rawPixel[index++] = pixel.b;
      }
    }
    return rawPixel;
  }

  public void StateExit(EGameState previouseState, EGameState currentState) {
    // Clearing the heatmap flag means the next replay starts without it.
    ReplayReader?.Close();
    Level?.Destroy();
    ReplayReader = null;
    Level = null;
    Canvas.gameObject.SetActive(false);
    ShowHeatmap = false;
  }

  public void StateChange(EGameState previouseState, EGameState currentState) { }

  public void TrySettingNewReplayPosition(float time) {
    if (!_ignoreReplayPositionChange) {
      Level.TrySettingNewReplayPosition(time);
    }
  }

  public void TogglePlay() {
    // Any state other than Pause moves to Pause, including GIF recording.
    NextState = CurrentState == State.Pause ? State.Play : State.Pause;
  }

  public void JumpToNextFrame() {
    // Frame stepping works only while paused, relative to the reader's current frame index.
    if (Level.World.Paused) {
      Level.TrySettingReplayFrame(ReplayReader.FrameIndex + 1);
    }
  }

  public void JumpToPreviouseFrame() {
    if (Level.World.Paused) {
      Level.TrySettingReplayFrame(ReplayReader.FrameIndex - 1);
    }
  }

  public void StartGifRecording() {
    NextState = State.GifRecording;
  }

  public void ToggleIngameUI() {
    HideIngameUI = !HideIngameUI;
    Level.World.UI.Canvas.enabled = !HideIngameUI;
  }

  public void TakeScreenshot() {
    // The replay UI is hidden only for the capture and then restored according to HideReplayUI.
    ReplayUIRoot.SetActive(false);

    var destDir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Retimed");
    string path = IOUtil.CreateUniquePath(destDir, "Retimed Screenshot", true, ".png");
    ScreenshotUtil.TakeScreenshot(path, 3840, 2160, Game.Current.References.Camera);

    ReplayUIRoot.SetActive(!HideReplayUI);
  }

  public void AddNewReplay(string path, ReplayHeader header) {
    // The list is trimmed to one below the cap first, so after inserting at the front it holds at
    // most MaxNumberOfReplays. The new replay sits at index 0, which keeps the newest-first order.
    RemoveEcessReplays(MaxNumberOfReplays - 1);
    Replays.Insert(0, new ReplayInfo { Path = path, Header = header });
  }

  /// <summary>
  /// Removes entries from the end, which are the oldest, until newCount remain. Their files are
  /// deleted unless the user preserves replays, and the list entry is removed even when the delete
  /// fails.
  /// </summary>
  public void RemoveEcessReplays(int newCount) {
    var deleteReplays = !UserSettings.PreserveReplays;
    while (Replays.Count > newCount) {
      var lastIndex = Replays.Count - 1;
      if (deleteReplays) {
        IOUtil.TryDelete(Replays[lastIndex].Path);
      }
      Replays.RemoveAt(lastIndex);
    }
  }
}
