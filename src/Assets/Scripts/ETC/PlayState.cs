using Quantum.Retimed.Assets;
using Rewired;
using System.Linq;
using UnityEngine;
using Quantum.Retimed.Util;
using System;

public class PlayState : MonoBehaviour, IState {
  [Serializable]
  public class Auto {
    [SceneName]
    public string LevelName;
    public TeamMode TeamMode;
    public RoundMode RoundMode;
    public LevelMode LevelMode;
    public int Difficulty;
    public int PlayerCount;
    public bool AutoRestart;

    private bool StoryMode => RoundMode == RoundMode.Story;
  }

  [Serializable]
  public class EditorSettings {
    public int KillCap;
    public bool StationaryCam;
    public bool RandomInput;
    public bool ShowUI;
    public bool AutoStart;
    public Auto AutoSettings;
  }

  public bool UseEditorSettings;
  public EditorSettings Settings;
  public Level Level;
  #region State
  public int Priority => 50;

  bool _autostartSettingsCreated = false;

  public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) {
    if (isAllreadyActive) {
      return state == EGameState.IngameAudioSettings ||
      state == EGameState.IngameGraphicsSettings ||
      state == EGameState.IngameLanguageSelection ||
      state == EGameState.PauseMenu ||
      state == EGameState.PauseResume ||
      state == EGameState.Play ||
      state == EGameState.IngameSettings ||
      state == EGameState.IngameHowToPlay;
    } else {
      return state == EGameState.Play;
    }
  }

  public void Init() { }

  public void StateEnter(EGameState previousState, EGameState currentState) {
    var roundSettings = Game.Current.PlayRoundSettings;
    var useEditorSettings = false;
#if UNITY_EDITOR
    useEditorSettings = UseEditorSettings;
#endif
    roundSettings.StationaryCam = UserSettings.StationaryCam;

    if (useEditorSettings && !_autostartSettingsCreated) {
      var autoStartSettings = Settings.AutoSettings;
      var playerCount = Mathf.Min(autoStartSettings.PlayerCount, roundSettings.OnlineMatchmaking ? 4 : 5);
      var localPlayers = Game.Current.LocalPlayers;
      localPlayers.Clear();
      if (roundSettings.RandomInput) {
        for (var i = 0; i < playerCount; i++) {
          localPlayers.Add(new PlayerStartSetting {
            BaseSkinID = i,
            SubSkinID = 0,
            ColorID = Game.Assets.CharacterSkins[i].DefaultColorSkinID,
            TeamID = i,
            ID = QuantumRoom.UserID
          });
        }
      } else {
        var rPlayers = InputHandler.RewiredPlayers.Where(p => p.controllers.joystickCount > 0 || p.controllers.hasKeyboard).ToArray();
        playerCount = Mathf.Min(playerCount, rPlayers.Length);
        for (var i = 0; i < playerCount; i++) {
          if (autoStartSettings.TeamMode == TeamMode.Duel) {
            var taamID = (i > 1 ? UnityEngine.Random.Range(0, 2) : i) + 1;
            localPlayers.Add(new PlayerStartSetting {
              DeviceIndex = rPlayers[i].id,
              BaseSkinID = i,
              SubSkinID = taamID,
              ColorID = taamID,
              TeamID = taamID,
              ID = QuantumRoom.UserID
            });
          } else {
            var skinID = (i + 1) % 4;
            localPlayers.Add(new PlayerStartSetting {
              DeviceIndex = rPlayers[i].id,
              BaseSkinID = skinID,
              SubSkinID = 0,
              ColorID = Game.Assets.CharacterSkins[skinID].DefaultColorSkinID,
              TeamID = i,
              ID = QuantumRoom.UserID
            });
          }
        }
      }

      var levelIndex = Game.Assets.LevelSettings.Levels.IndexOf(l => l.LevelName == autoStartSettings.LevelName);
      if (levelIndex == -1) {
        Debug.LogWarningFormat("Level " + autoStartSettings.LevelName + " not found");
        levelIndex = 0;
      }
      Game.Current.CurrentModifier = UserSettings.Modifier;
      roundSettings.LevelIndex = levelIndex;
      roundSettings.AutoRestart = autoStartSettings.AutoRestart;
      roundSettings.TeamMode = autoStartSettings.TeamMode;
      roundSettings.RoundMode = autoStartSettings.RoundMode;
      roundSettings.StoryModeDifficulty = autoStartSettings.Difficulty;
      roundSettings.LevelMode = LevelMode.Replay;
      roundSettings.TournamentRules = autoStartSettings.RoundMode == RoundMode.ProFeatures;
      roundSettings.RoundTimer = roundSettings.TournamentRules;

      if (roundSettings.RoundMode == RoundMode.Championship) {
        LevelSelection.GenerateRandomChampionshipLevels(roundSettings);
      }

      _autostartSettingsCreated = true;

      if (autoStartSettings.RoundMode == RoundMode.Championship) {
        Game.ChangeMainGameState(EGameState.LevelSelection);
        return;
      }
    }
    Level = global::Level.CreateLevel(roundSettings, Game.Current.References.Camera);
  }

  public void StateUpdate(UIInput uiInput) {
    if (Level != null) { Level.Update(uiInput); }
  }

  public void StateExit(EGameState previouseState, EGameState currentState) {
    if (Level != null) {
      Level.Destroy();
      Level = null;
    }
  }
  public void StateChange(EGameState previouseState, EGameState currentState) { }

  #endregion
}
