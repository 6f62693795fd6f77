/*
 * Drives the pause overlay used during character selection, level selection and play. Each static
 * entry point records why the pause opened (button, controller disconnect or Steam overlay) in the
 * shared Type, and which player opened it in Game.Current.ActiveOverlayPlayer. OpenStartPage then
 * switches the pause state to the matching pause page. OnStateEnter reads that shared state to set
 * the title, the buttons and the list of changed modifiers. ExitPause undoes this through
 * ResetOverlayState. In WiFi matches, opening and closing both send a PauseCommand to the
 * simulation. StateUpdate polls every Rewired player each frame to open or close the overlay.
 */
using System;
using Quantum;
using Rewired;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using I2.Loc;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class PauseOverlay : MonoBehaviour, IState
{
    public Localize Title;
    public TextMeshProUGUI TitleText;
    public Text SubTitle;
    
    public GameObject Root;

    public GameObject MainMenuButton;
    public GameObject LeaveButton;
    public GameObject RetryButton;
    public UIButton ChangeCharacterButton;
    public GameObject LevelSelectionButton;
    public GameObject CharacterSelectionButton;
    public Color DisconnectColor;

    public GameObject ChangedModifierRoot;
    public TextMeshProUGUI[] ChangedModifierTexts;

    /// <summary>
    /// Static, so the static entry points and the instance's OnStateEnter share it. It keeps its
    /// value until the next open call.
    /// </summary>
    public static PauseType Type;
    /// <summary>
    /// Shown as the subtitle only for ControllerDisconnect pauses.
    /// </summary>
    public static string ActivePlayerName;

    public int Priority => 50;

    public enum PauseType
    {
        Pause,
        ControllerDisconnect,
        SteamOverlayOpen
    }
    
    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
    {
        return state == EGameState.CharacterSelection ||
            state == EGameState.LevelSelection ||
            state == EGameState.Play;
    }

    public void Init()
    {
        ResetOverlayState();
    }

    public void StateEnter(EGameState previousState, EGameState currentState)
    {
    }

    public void OnStateEnter()
    {
        // Reads the main state rather than the pause state, so the title and buttons reflect the
        // screen being paused.
        var state = Game.Current.MainState.State;
        var roundSettings = Game.Current.PlayRoundSettings;
        var localMatch = roundSettings.LevelMode == LevelMode.LocalMatch;
        var searchingForOnlineMatchmaking = roundSettings.SearchingForOnlineMatchmaking;

        // In play, both ControllerDisconnect and SteamOverlayOpen get the Disconnected title; only
        // a plain pause shows Pause.
        Title.Term = state switch
        {
            EGameState.LevelSelection => "Menu/LevelSelection",
            EGameState.CharacterSelection => "Menu/CharacterSelection",
            _ => Type != PauseType.Pause ? "Menu/Disconnected" : "Menu/Pause"
        };
        TitleText.color = Type == PauseType.ControllerDisconnect ? DisconnectColor : Color.white;

        // For a Steam overlay pause the root is hidden, so the pause state is held but nothing of
        // the overlay is shown.
        Root.SetActive(Type != PauseType.SteamOverlayOpen);
        SubTitle.text = Type == PauseType.ControllerDisconnect ? ActivePlayerName : null;

        // The main menu and leave buttons are exclusive. Leave appears for local matches or while
        // searching for online matchmaking; main menu appears otherwise.
        MainMenuButton.SetActive(!localMatch && !searchingForOnlineMatchmaking);

        LeaveButton.SetActive(localMatch || searchingForOnlineMatchmaking);

        // Going back to character selection is offered only from level selection, in non-local
        // matches, before any round has been played.
        CharacterSelectionButton.SetActive(state == EGameState.LevelSelection 
            && !localMatch && roundSettings.NumberOfRoundsPlayed == 0);

        LevelSelectionButton.SetActive(state == EGameState.Play 
            && (roundSettings.StoryMode || roundSettings.RoundMode == RoundMode.SingleRound));

        RetryButton.SetActive(state == EGameState.Play && roundSettings.StoryMode);
        
        ChangeCharacterButton.gameObject.SetActive(state == EGameState.CharacterSelection);
        var selections = Game.Current.References.CharacterSelection.PlayerSelections;
        // The button is inactive when no overlay player is set, as in a Steam overlay pause. It is
        // also inactive when no local selection uses that player's id as its device index.
        ChangeCharacterButton.Inactive = Game.Current.ActiveOverlayPlayer == null 
            || !Array.Exists(selections, p => 
                p.IsLocal && p.Setting.DeviceIndex == Game.Current.ActiveOverlayPlayer.id);

        var modifier = Game.Current.CurrentModifier;
        // With a default or disabled modifier the list is hidden and the rest of the method is
        // skipped.
        if (modifier.IsDefault() || !modifier.Enabled)
        {
            ChangedModifierRoot.SetActive(false);
            return; 
        }
        var textIndex = 0;
        ChangedModifierRoot.SetActive(true);
        // The three arrays are read by the same index, so a difference at index i is labelled with
        // IndexedTerms[i] and stringValues[i].
        var defaultValues = Modifier.Default.GetIndexedValues();
        var values = modifier.GetIndexedValues();
        var stringValues = modifier.GetIndexedStringValues();
        
        for (var i = 0; i < defaultValues.Length; i++)
        {
            if (!defaultValues[i].Equals(values[i]))
            {
                var modifierText = ChangedModifierTexts[textIndex];
                modifierText.gameObject.SetActive(true);
                modifierText.text = LocalizationManager.GetTermTranslation(Modifier.IndexedTerms[i]) + ": " + ConvertModifierValueString(stringValues[i]);
                // Each differing value fills the next text slot, and the loop stops once every
                // slot is used. Example: with differences at indices 3 and 7 and four slots, slots
                // 0 and 1 are filled and textIndex ends at 2.
                if (++textIndex < ChangedModifierTexts.Length)
                    continue;
                break;
            }

            if (i == 22)
                break;
        }
        
        // Slots from textIndex on are hidden so that texts from an earlier opening do not stay
        // visible; in the example above, slots 2 and 3.
        for (var i = textIndex; i < ChangedModifierTexts.Length; i++)
        {
            ChangedModifierTexts[i].gameObject.SetActive(false);
        }
    }

    public void OnStateExit()
    {
        ChangedModifierRoot.SetActive(false);
    }

    /// <summary>
    /// RawValue takes precedence over TermValue, and a TermExtension translation is appended to
    /// either. Example: RawValue "3" with a TermExtension gives "3" followed by the extension's
    /// translation. With all three null the result is empty.
    /// </summary>
    public string ConvertModifierValueString(ModifierEnumExtensions.ModifierValueString modifierString)
    {
        var valueString = "";

        if (modifierString.RawValue != null)
            valueString = modifierString.RawValue;
        else if (modifierString.TermValue != null)
            valueString = LocalizationManager.GetTermTranslation(modifierString.TermValue);

        if (modifierString.TermExtension != null)
            return valueString + LocalizationManager.GetTermTranslation(modifierString.TermExtension);

        return valueString;
    }

    public void StateUpdate(UIInput uiInput)
    {
        for (var i = 0; i < InputHandler.RewiredPlayers.Count; i++)
        {
            var player = InputHandler.RewiredPlayers[i];
            // Either pause action toggles the overlay: it closes it when open and otherwise opens
            // it for the pressing player.
            if (player.GetButtonDown((int)GameAction.WorldPause) || player.GetButtonDown((int)GameAction.Pause))
            {
                if (Game.Current.PauseOverlayActive)
                    ExitPause();
                else
                {
                    OnPausePressed(player);
                }
            }

            if (Game.Current.State == EGameState.LevelSelection && player.GetButtonDown((int)GameAction.UIChangeModifier))
            {
                // Each step is null-conditional, so with no world or frame the result is null and
                // the modifier shortcut is ignored.
                var frameOnlineRoundSetting = Game.Current
                    .ActiveWorld?.QuantumGame?.Frames?.Current?.RuntimeConfig?.RoundSettings?.OnlineMatchmaking;
                // Acts only when the frame's round settings say online matchmaking is false and no
                // pause is open. The pause is opened first, and the modifier settings state is
                // entered after it.
                if (frameOnlineRoundSetting != null && frameOnlineRoundSetting == false && !Game.Current.PauseOverlayActive)
                {
                    OnPausePressed(player);
                    Game.ChangeGameState(EGameState.IngameModifierSettings);
                }
            }
        }

        if (Game.Current.PauseOverlayActive)
        {
            // Releasing abort closes the overlay only on these three pause pages, and only for the
            // player who opened it. On other pause pages abort is not handled here.
            if ((
                    Game.Current.PauseState.State == EGameState.CharacterSelectionPause
                    || Game.Current.PauseState.State == EGameState.LevelSelectionPause
                    || Game.Current.PauseState.State == EGameState.PauseMenu
                )
                && Game.Current.ActiveOverlayPlayer != null
                && Game.Current.ActiveOverlayPlayer.GetButtonUp((int) GameAction.UIAbort))
            {
                ExitPause();
                return;
            }

            // A Steam overlay pause ends once SteamWrapper reports the overlay is no longer
            // active.
            if (Type == PauseType.SteamOverlayOpen && !SteamWrapper.OverlayActivated)
            {
                ExitPause();
            }
        }
    }

    /// <summary>
    /// Does nothing while no overlay is active. Otherwise it clears the pause navigation, moves the
    /// pause state to None flagged as backward navigation, and clears NextFramePauseOverlayActive.
    /// PauseOverlayActive itself is not changed here.
    /// </summary>
    public static void ResetOverlayState()
    {
        if (Game.Current.PauseOverlayActive)
        {
            Game.Current.IsNavigatingBack = true;
            Game.Current.PauseState.NavigationStack.Clear();
            Game.Current.PauseState.NextGameStates.Clear();
            Game.Current.InternalChangeGameState(Game.Current.PauseState, EGameState.None, true, false);

            Game.Current.NextFramePauseOverlayActive = false;
            Game.Current.IsNavigatingBack = false;
        }
    }
    
    /// <summary>
    /// Pass unPauseInPlayMode as false when the caller leaves, reloads or changes screens instead
    /// of resuming, so no unpause command is sent.
    /// </summary>
    public static void ExitPause(bool unPauseInPlayMode = true)
    {
        if (Game.Current.MainState.State == EGameState.Play && unPauseInPlayMode)
        {
            var frame = Game.Current.ActiveWorld?.QuantumGame?.Frames?.Current;
            // Only WiFi matches send the command. The level mode is read from the current frame's
            // runtime config, and with no frame no command is sent.
            if (frame != null &&
                frame.RuntimeConfig.RoundSettings.LevelMode == LevelMode.WiFiMatch)
            {
                Game.Current.ActiveWorld.QuantumGame
                    .SendCommand(new PauseCommand(false));
            }
        }
        ResetOverlayState();
    }

    public static void OnPausePressed(Rewired.Player player)
    {
        Type = PauseType.Pause;
        Game.Current.ActiveOverlayPlayer = player;
        OpenStartPage();
    }

    /// <summary>
    /// Stores the disconnected player's name for the subtitle.
    /// </summary>
    public static void OnControllerDisconnected(Rewired.Player player, string name)
    {
        Type = PauseType.ControllerDisconnect;
        ActivePlayerName = name;
        Game.Current.ActiveOverlayPlayer = player;
        OpenStartPage();
    }

    /// <summary>
    /// No player owns a Steam overlay pause, so UIAbort cannot close it. It ends through the
    /// overlay check in StateUpdate.
    /// </summary>
    public static void OnSteamOverlayOpened()
    {
        Type = PauseType.SteamOverlayOpen;
        Game.Current.ActiveOverlayPlayer = null;
        OpenStartPage();
    }

    public static unsafe void OpenStartPage()
    {
        //No pause during countdown
        if (Game.Current.MainState.State == EGameState.Play)
        {
            var frame = Game.Current.ActiveWorld?.QuantumGame?.Frames?.Current;
            // In play the overlay opens only after the round has started. A press during the
            // countdown, or with no frame, does nothing and leaves both overlay flags unset.
            if (frame == null || frame.Global->Round.State != RoundState.Started)
            {
                return;
            }
        }
        
        Game.Current.PauseOverlayActive = true;
        Game.Current.NextFramePauseOverlayActive = true;
        switch (Game.Current.MainState.State)
        {
            case EGameState.CharacterSelection:
                Game.ChangeGameState(EGameState.CharacterSelectionPause);
                break;
            case EGameState.LevelSelection:
                Game.ChangeGameState(EGameState.LevelSelectionPause);
                break;
            case EGameState.Play:
            case EGameState.Replay:
                if (Game.Current.PlayRoundSettings.LevelMode == LevelMode.WiFiMatch)
                {
                    Game.Current.ActiveWorld.QuantumGame
                        .SendCommand(new PauseCommand(true));
                }

                Game.ChangeGameState(EGameState.PauseMenu);
                break;
            default:
                // Any other main state, such as the main menu, throws instead of opening the
                // overlay.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Any state change while the overlay is active closes the pause, including the unpause command
    /// in play.
    /// </summary>
    public void StateChange(EGameState previouseState, EGameState currentState)
    {
        UnityEngine.Debug.Log("State change");
        ExitPause();
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
        UnityEngine.Debug.Log("State exit");
        ExitPause();
    }
    
    public void Resume()
    {
        ExitPause();
    }
    
    /// <summary>
    /// No unpause is sent because the level is reloaded right after.
    /// </summary>
    public void Restart()
    {
        ExitPause(unPauseInPlayMode: false);
        Game.Current.References.Play.Level.Reload();
    }

    public void Leave()
    {
        // While searching for a match, leaving needs no confirmation. It goes back to QuickPlay if
        // the main state holds it, else to CommunityEvent, else to PrivateLobby.
        if (Game.Current.PlayRoundSettings.SearchingForOnlineMatchmaking)
        {
            ExitPause(unPauseInPlayMode: false);
            if (Game.Current.MainState.HasState(EGameState.QuickPlay))
            {
                Game.Current.NavigateBack(Game.Current.MainState, EGameState.QuickPlay);
            }
            else if (Game.Current.MainState.HasState(EGameState.CommunityEvent))
            {
                Game.Current.NavigateBack(Game.Current.MainState, EGameState.CommunityEvent);
            }
            else
            {
                Game.Current.NavigateBack(Game.Current.MainState, EGameState.PrivateLobby);
            }
        }
        else
        {
            Game.ChangeGameState(EGameState.LeaveConfirmation);
        }
    }

    /// <summary>
    /// Goes back to CommunityEvent if present, else to PrivateLobby, else to the main menu.
    /// </summary>
    public void LeaveConfirmed()
    {
        ExitPause(unPauseInPlayMode: false);
        if (Game.Current.MainState.HasState(EGameState.CommunityEvent))
        {
            Game.Current.NavigateBack(Game.Current.MainState, EGameState.CommunityEvent);
        }
        else if (Game.Current.MainState.HasState(EGameState.PrivateLobby))
        {
            Game.Current.NavigateBack(Game.Current.MainState, EGameState.PrivateLobby);
        }
        else
        {
            Game.ChangeMainGameState(EGameState.MainMenu);  
        }
    }

    /// <summary>
    /// Uses the overlay player's id as the device index, the same match OnStateEnter uses to set
    /// this button's Inactive flag.
    /// </summary>
    public void ChangeCharacter()
    {
        Game.Current.References.CharacterSelection.ChangeCharacterByDeviceIndex(
            Game.Current.ActiveOverlayPlayer.id);
        ExitPause();
    }

    /// <summary>
    /// Closes the pause without unpausing and lets the simulation command perform the switch. With
    /// no world, nothing is sent.
    /// </summary>
    public void GoToCharacterSelection()
    {
        ExitPause(unPauseInPlayMode: false);
        Game.Current.ActiveWorld?.QuantumGame?.SendCommand(new GoBackToCharacterSelectionCommand());
    }

    public void GoToLevelSelection()
    {
        ExitPause(unPauseInPlayMode: false);
        Game.Current.ActiveWorld?.QuantumGame?.SendCommand(new GoBackToLevelSelectionCommand());
    }
}
