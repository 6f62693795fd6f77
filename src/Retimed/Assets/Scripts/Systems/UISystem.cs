/*
 * Drives the in-game HUD from the simulation frame: score panels, kill cap, round timer with
 * overtime, ammunition icons and the quick-chat pad. Frame state is only read. View objects cache
 * what was last applied (AppliedKillCap, ShotsDisplayed, AppliedCategory), so unchanged values
 * skip UI writes. Score panels are built by CreateScoreDisplay, extended by
 * AddHaeadToTeamScoreDisplay and refreshed by DisplayOverlayUI, while quick-chat input becomes
 * QuickChatCommand values.
 */
using System.Collections.Generic;
using Photon.Deterministic;
using UnityEngine;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using Rewired;
using TMPro;
using System.Linq;
using Input = UnityEngine.Input;
using Player = Quantum.Player;

public static unsafe partial class UISystem {
  /// <summary>
  /// Device action IDs; the array index becomes the chat slot, so this order fixes which button
  /// sends which message.
  /// </summary>
  public static readonly int[] QuickChatActions = {23, 21, 22, 24};

  public static void DisplayOverlayUI(Frame f, IngameUI ui, LocalComponents localComponent) {
    var scoreDisplays = localComponent.ScoreDisplays.Displays;
    var settings      = f.RuntimeConfig.RoundSettings;

    if (ui != null) {
      for (var i = 0; i < scoreDisplays.Count; ++i) {
        UpdateScoreDisplay(f, scoreDisplays[i], settings);
      }

      var roundCap = f.Global->Round.KillCap;
      // The text is rewritten only when the cap changes.
      if (localComponent.UICache.AppliedKillCap != roundCap) {
        ui.RoundCapText.text              = MathUtil.ToStringCached(roundCap);
        localComponent.UICache.AppliedKillCap = roundCap;
      }

      UpdateTimeDisplay(f, ui);
    }
  }

  private static void UpdateModifierDisplay(IngameUI ui, float currentTime) {
    var bulletSpeed = BulletSystem.BulletSpeedMultiplier(currentTime);
    var respawnTime = AmmunitionSystem.AmmunitionSpawnMultiplier(currentTime);
                                             
    // The panel is shown only when the setting is on and a multiplier differs from 1.
    var displayDisplay = UserSettings.FasterBullets && UserSettings.FasterBullets && (bulletSpeed != 1f || respawnTime != 1f);
    ui.ModifierRoot.SetActive(displayDisplay);


    if (!displayDisplay) {
      return;
    }

    // Two decimals, so 1.5 shows as "1.50".
    ui.BulletSpeedText.text                  = bulletSpeed.ToString("0.00");
    ui.AmmunitionRespawnDurationText.text = respawnTime.ToString("0.00");
  }

  private static float UpdateTimeDisplay(Frame f, IngameUI ui) {
    var         settings            = f.RuntimeConfig.RoundSettings;
    var         time                = f.Global->Time.Time.AsFloat;

    // Clamped so that elapsed and remaining values start from zero.
    if (time < 0)
      time = 0;

    if (ShowIngameTimer(f)) {
      if (!ui.RoundTimer.activeSelf) {
        ui.RoundTimer.SetActive(true);
      }

      // Story mode shows elapsed time; other modes count down.
      if (settings.StoryMode) {
        var timeLeft = time;
        if (timeLeft < 0)
          timeLeft = 0;

        ui.RoundTimerText.text = MathUtil.MinutesSecondsMillisecondsFormat(timeLeft);
      } else {
        
        // Remaining seconds come from the round timer length if set, else from the RoundDuration
        // modifier in minutes; a value of 3 at time 175 leaves 5.
        var timeLeft = settings.RoundTimer ? settings.RoundTimerLength.AsFloat - time : f.Global->Modifier.RoundDuration.Value() * 60 - time;
        // Past zero in a running round, the digits give way to the overtime marker.
        if (timeLeft < 0 && f.Global->Round.State == RoundState.RoundRunning) {
          ui.RoundTimerTextRoot.SetActive(false);
          ui.Overtime.SetActive(true);
        } else { 
          // Digits refresh only while their root is active, so after overtime hides it they stay
          // as they were.
          if (ui.RoundTimerTextRoot.activeSelf) {
            if (timeLeft < 0) {
              timeLeft = 0;
            }
            ui.RoundTimerText.text = MathUtil.MinutesSecondsMillisecondsFormat(timeLeft);
          }
        }

        // The countdown starts within the last six seconds unless it is already playing.
        if (timeLeft > 0 && timeLeft <= 6 && !ui.OvertimeCountdown.IsPlayingCountdown()) {
          ui.OvertimeCountdown.PlayOvertimeCountdown(null);
        }

        // The text is pink only when 0 < timeLeft <= 10.
        ui.RoundTimerText.color = timeLeft > 10 || timeLeft <= 0 ? Game.Assets.UIBlack : Game.Assets.UIPink;
      }
    } else {
      if (ui.RoundTimer.activeSelf) {
        ui.RoundTimer.SetActive(false);
      }
    }

    return time;
  }

  public static bool ShowIngameTimer(Frame f) {
    var settings = f.RuntimeConfig.RoundSettings;
    var roundState = f.Global->Round.State;
    var roundModifier = f.Global->Modifier.RoundDuration;
    // Any RoundDuration other than Zero or Eleven makes the round timed.
    bool modifierTimer = roundModifier != Modifier_DefaultOneToTenUnlimited.Zero && roundModifier != Modifier_DefaultOneToTenUnlimited.Eleven;

    // Relies on RoundState order: Transition and later states hide the timer.
    return (settings.RoundTimer || settings.StoryMode || modifierTimer) && !UserSettings.HideIngameUI && roundState < RoundState.Transition;
  }

  public static LocalScoreDisplay CreateScoreDisplay(Frame f, IngameUI ui, int teamID) {
    var settings       = f.RuntimeConfig.RoundSettings;
    var teamMode       = settings.TeamMode == TeamMode.Team;
    var battleXMode    = settings.RoundMode == RoundMode.BestOf;
    var bestOfRounds   = settings.BOxTargetRoundWins;
    var storyMode      = settings.StoryMode;
    var storyDifficult = settings.StoryModeDifficulty;

    // In team mode allPlayers stays empty; members are added by AddHaeadToTeamScoreDisplay.
    var scoreDisplay   = ui.ClaimScore();
    var allPlayers     = new List<EntityRef>();

    Color displayColor;
    if (teamMode) {
      // Team Icon
      scoreDisplay.TeamImage.sprite = Game.Assets.TeamIcons[teamID];
      scoreDisplay.TeamImage.enabled = true;

      displayColor = Game.Assets.ColorSkins[teamID].Color;
    } else {
      // Character head + player name
      var playerIter = f.GetAllPlayers();
      while (playerIter.Next()) {
        if ((*playerIter.Current).TeamID.ID == teamID) {
          allPlayers.Add((*playerIter.Current).EntityRef);
        }
      }

      // The first player found with this team ID supplies the head, color and name.
      var playerSkin = f.GetPlayer(allPlayers[0])->PlayerSkin;
      var subskin    = Game.Assets.CharacterSkins[playerSkin.BaseSkinID].Subskins[playerSkin.SubSkinID];
      var colorskin  = Game.Assets.ColorSkins[playerSkin.ColorID];
      var name       = QuantumWorld.GetPlayerNameCensored(playerSkin);

      scoreDisplay.CharacterImage.sprite  = subskin.HeadAlive;
      scoreDisplay.CharacterImage.enabled = true;

      displayColor = colorskin.Color;

      scoreDisplay.NameText.text = name;
      scoreDisplay.NameText.color = colorskin.Color;
    }

    // BO X
    if (battleXMode) {
      // Wins come from RoundScores row 0; best of 3 with 1 win colors pip 0 and greys pips 1 and
      // 2.
      var wins = settings.RoundScores[0, teamID];
      for (var i = 0; i < bestOfRounds; ++i) {
        scoreDisplay.BOXScores[i].enabled = true;
        scoreDisplay.BOXScores[i].color = i < wins ? displayColor : new Color32(210, 210, 210, 255);
      }
    }

    if (storyMode) {
      for (var i = 0; i < scoreDisplay.Stars.Length; ++i) {
        // Nonzero difficulty shows the stars; difficulty 0 shows the infinity star.
        scoreDisplay.Stars[i].enabled = storyDifficult != 0;
        scoreDisplay.Stars[i].color = displayColor;

      }

      scoreDisplay.InfinityStar.enabled = storyDifficult == 0;
      scoreDisplay.InfinityStar.color   = displayColor;
    }

    scoreDisplay.Color.color      = displayColor;
    scoreDisplay.ScoreText.text   = "0";
    // The score starts at 0 and is hidden in story mode.
    scoreDisplay.ScoreText.enabled = !storyMode;
    scoreDisplay.gameObject.SetActive(!UserSettings.HideIngameUI);

    return new LocalScoreDisplay {
      Type      = LocalScoreDisplay.ScoreType.Single,
      Reference = scoreDisplay,
      TeamID    = teamID,
      Players   = allPlayers,
    };
  }

  public static void AddHaeadToTeamScoreDisplay(LocalScoreDisplay scoreDisplay, IngameUI ui, Player* player, int teamID) {
    var playerSkin = player->PlayerSkin;

    // Players.Count before the Add is the next free head slot, so this must come before the Add.
    scoreDisplay.Reference.Heads[scoreDisplay.Players.Count].sprite  = Game.Assets.CharacterSkins[playerSkin.BaseSkinID].Subskins[playerSkin.SubSkinID].HeadAlive;
    scoreDisplay.Reference.Heads[scoreDisplay.Players.Count].enabled = true;
    scoreDisplay.Players.Add(player->EntityRef);
  }

  public static void DisplayBulletCounts(Frame f, LocalComponents localComponents) {
    var playerIterator     = f.GetAllPlayers();
    while (playerIterator.Next()) {
      var player   = playerIterator.Current;
      var shots    = player->Shots;
      var playerUI = localComponents.GetLocalShots(player->EntityRef);

      // Skipped when the shown count already matches, so icons toggle only on change.
      if (playerUI.ShotsDisplayed == shots.ShotsLeft) {
        continue;
      }

      // With 3 icons, 1 shot shows icon 0 and hides icons 1 and 2, while 5 shots show all 3.
      var enabledCount = Mathf.Min(shots.ShotsLeft, playerUI.Bullets.Count);
      for (var i = 0; i < enabledCount; i++) {
        playerUI.Bullets[i].enabled = true;
      }
      for (var i = enabledCount; i < playerUI.Bullets.Count; ++i) {
        playerUI.Bullets[i].enabled = false;
      }
      playerUI.ShotsDisplayed = shots.ShotsLeft;
    }
  }

  public static void UpdateQuickChat(QuantumGame game, Frame f, int[] localPlayers, LocalComponents localComponents) {
    var settings = f.RuntimeConfig.RoundSettings;
    // Replay files get no quick-chat input or display.
    if (settings.LevelMode == LevelMode.ReplayFile) {
      return;
    }

    var mouseCursor = localComponents.MouseCursor;
    var roundState = f.Global->Round.State;
    var levelSelection = Game.Current.MainState.State == EGameState.Play && (roundState == RoundState.Transition || roundState == RoundState.TransitionGameOver || roundState == RoundState.LevelOver);

    // The category picks the set of four messages; the chat type is category * 4 + slot, so
    // category 2, slot 3 is type 11.
    int chatCategory = 1;
    if (settings.CharacterSelection || roundState == RoundState.CharacterSelection) {
      chatCategory = 0;
    } else if (levelSelection) {
      // level selection
      chatCategory = 2;
    } else if (roundState == RoundState.RoundRunning) {
      chatCategory = 1;
    }

    var playerIterator = f.GetAllPlayers();
    while (playerIterator.Next()) {
      var player      = playerIterator.Current;

      // Only players controlled on this machine are handled.
      if (!localPlayers.Contains((int) player->Fields.PlayerRef)) {
        continue;
      }

      var chatDisplay      = localComponents.GetLocalQuickChat(player->EntityRef);
      var quickChatActive = chatDisplay.IsActive;

      // While paused no input is read, but the timeout, labels and position still update.
      if (!Game.Current.PauseOverlayActive) {
        if (player->EntityRef == mouseCursor.Player) {
          var quickChatKeyHeld = Input.GetKey(KeyCode.Q);
          var confirmPressed = Input.GetMouseButton(0);

          if (quickChatActive) {
            var selectedAction = -1;
            var direction = mouseCursor.MousePosition;
            
            // Selection is based on player position in level selection
            if (levelSelection) {
              // In level selection the direction runs from the pad to the mouse in world space.
              direction = Game.Current.References.Camera.ScreenToWorldPoint(Input.mousePosition) - chatDisplay.Root.position;
            }
            // A length of 1 or less selects nothing; otherwise the dominant axis picks up 0, right
            // 1, down 2 or left 3, so (2, -0.5) gives 1.
            if (direction.magnitude > 1) {
              // Find the four actions defined by the pad
              if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y)) {
                selectedAction = direction.x > 0 ? 1 : 3;
              } else {
                selectedAction = direction.y > 0 ? 0 : 2;
              }
            }

            for (int i = 0; i < chatDisplay.QuickChats.Length; i++) {
              chatDisplay.QuickChats[i].Root.transform.SetLocalScale(selectedAction == i ? 1.5f : 1f);
            }

            // Releasing Q or clicking confirms: the slot is sent, float.MinValue closes the pad,
            // and ActionConfirmed blocks reopening until Q is released; while Q is held, the
            // timeout keeps being refreshed.
            if (!quickChatKeyHeld || confirmPressed) {
              if (selectedAction != -1) {
                SendQuickChat(game, chatCategory, selectedAction, (int) player->Fields.PlayerRef);
              }

              chatDisplay.ActivationTime = float.MinValue;
              chatDisplay.ActionConfirmed  = true;
              chatDisplay.ConfirmButtonPressed = confirmPressed;
            } else {
              chatDisplay.ActivationTime   = Time.unscaledTime;
            }

          } else if (quickChatKeyHeld && !chatDisplay.ActionConfirmed) {
            // Start quick chat always on hold
            chatDisplay.ActivationTime   = Time.unscaledTime;
            Game.Current.References.Chat.Show();
          } else if (!quickChatKeyHeld) {
            // Releasing Q clears ActionConfirmed so the pad can open again.
            chatDisplay.ActionConfirmed = false;
          }

          if (!confirmPressed) {
            // Once set at confirmation, it stays true until the mouse button is released.
            chatDisplay.ConfirmButtonPressed = false;
          }

        } else {
          // For other players, the first chat button pressed opens the pad, and a press while it
          // is open sends that slot; only one button is handled per update.
          var device = InputHandler.GetDevicePlayer(f, player);

          for (int i = 0; i < QuickChatActions.Length; i++) {
            if (device.GetButtonDown(QuickChatActions[i])) {
              if (quickChatActive) {

                SendQuickChat(game, chatCategory, i, (int) player->Fields.PlayerRef);
                chatDisplay.ActivationTime = float.MinValue;

              } else {
                chatDisplay.ActivationTime   = Time.unscaledTime;
                Game.Current.References.Chat.Show();
              }
              break;
            }
          } 
        }
      }
      
      // The pad stays open for three seconds of unscaled time after ActivationTime; float.MinValue
      // + 3 stays below any real time, so confirming closes it at once.
      quickChatActive = chatDisplay.ActivationTime + 3 > Time.unscaledTime;
      for (int i = 0; i < chatDisplay.QuickChats.Length; i++) {    
        // Slots are hidden while Round.LevelSelection is set.
        chatDisplay.QuickChats[i].Root.SetActive(quickChatActive && !f.Global->Round.LevelSelection);
      }

      // Terms are rebuilt only when the category changes, using the same chat type that
      // SendQuickChat sends.
      if (chatDisplay.AppliedCategory != chatCategory) {
        for (int i = 0; i < chatDisplay.QuickChats.Length; i++) {
          var quickChat = chatDisplay.QuickChats[i];
          var chatType = (ChatType) (chatCategory * 4 + i);

          quickChat.Term = string.Format("QuickChat/{0}", chatType);
        }

        chatDisplay.AppliedCategory = chatCategory;
      }

      // Move quick chat with player
      if (levelSelection) {
        var screenPos = Game.Current.References.Camera.WorldToViewportPoint(player->Transform2D.Position.ToUnityVector3());
        var worldPos = player->Transform2D.Position.ToUnityVector3();
        // Outside 10–90% of the viewport on either axis, the pad is pinned to a fixed viewport
        // point with z set to 0.
        if (screenPos.x < 0.1f || screenPos.x > 0.9f || screenPos.y < 0.1f || screenPos.y > 0.9f) {
          worldPos = Game.Current.References.Camera.ViewportToWorldPoint(new Vector3(0.16f, 0.3f));
          worldPos.z = 0;
        }

        chatDisplay.Root.position = worldPos;
      } else {
        chatDisplay.Root.position = player->Transform2D.Position.ToUnityVector3();
      }
    }
  }

  public static void SendQuickChat(QuantumGame game, int chatCategory, int actionIndex, int playerIndex) {
    Debug.Log($"Send quick chat category:{chatCategory} action:{actionIndex} player:{playerIndex}");
    // Uses the same category * 4 + action encoding as the labels in UpdateQuickChat.
    game.SendCommand(playerIndex, new QuickChatCommand((ChatType) (chatCategory * 4 + actionIndex)));
  }
}
