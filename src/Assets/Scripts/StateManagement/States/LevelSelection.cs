/*
 * Runs the level-selection screen for the LevelSelection game state on top of a Quantum world.
 * StateEnter reads the round settings from the current frame and sets up level buttons, panels and
 * the start button for the round mode. StateUpdate steps the world once per call and redraws the
 * selection display only when the frame's selection, button interaction, cursor or difficulty, or
 * the language, has changed. Cursor changes go through OnUnselect, OnHoverEnter, OnPress and
 * OnClick, and the turn banner names who picks or bans next. In OnlineOnly rounds a hand-stepped
 * iterator animates the championship level list, and StateExit destroys the world.
 */
using System;
using System.Collections;
using I2.Loc;
using MSLib.Linq;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Systems;
using Quantum.Retimed.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public partial class LevelSelection : MonoBehaviour, IState
{
    #region Variables
    public LevelSelectionButton[] Buttons;

    public Canvas Canvas;
    public GameObject TurnBanner;
    public TextMeshProUGUI TurnMessage;
    public Localize TurnMessageLocalize;
    public LocalizationParamsManager TurnMessageParams;

    public GameObject CountdownRoot;
    public TextMeshProUGUI CountdownText;


    public GameObject SelectedLevelPanel;
    public GameObject StoryModeLines;
    public GameObject StoryModeRoot;
    public UIElement[] DifficultyButtons;
    public TextMeshProUGUI BestTime;
    public TextMeshProUGUI Rank;
    public RawImage Preview;
    public GameObject BanBanner;
    public Localize BanMessage;
    public Localize Description;
    public TextMeshProUGUI DescriptionText;
    public GameObject DescripctionReplacementSpace;
    public Image[] IconBackgrounds;
    public Image[] Icons;
    public UIElementBase StartButton;
    public Localize StartButtonText;
    public Image StartButtonBackground;

    public GameObject Lock;
    public GameObject Modifierprompt;

    public GameObject ChampionShipLevelRoot;
    public ChampionshipLevel[] ChampionShipLevels;
    public TextMeshProUGUI PlayText;

    #endregion

    #region State Management
    /// <summary>
    /// Navigation collection built from Buttons in Init; the championship transition enables its
    /// entries by level index.
    /// </summary>
    private UIElementCollection _ui;
    /// <summary>
    /// Iterator created in StateEnter for OnlineOnly rounds and stepped once per StateUpdate with
    /// MoveNext; it is null when there is none or once it has finished.
    /// </summary>
    private IEnumerator ChampionshipRoundtransition;
    private RoundMode _roundMode;
    /// <summary>
    /// Frame values seen at the last redraw, which StateUpdate compares to detect changes;
    /// _lastSelection uses -1 for no selection.
    /// </summary>
    private int _lastSelection;
    private int _lastDifficultySelection;
    private CursorState _lastCursorState;
    private ButtonInteraction _lastButtonInteration;
    /// <summary>
    /// Target of a pending state switch; None means stay, and StateUpdate changes the main game
    /// state whenever it holds anything else.
    /// </summary>
    private EGameState _nextState;
    private string _lastLanguage;
    
    private RejoinNewRoom _rejoinNewRoom = new RejoinNewRoom();

    #endregion

    #region State Managemnt

    public int Priority => 50;
    public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) { return state == EGameState.LevelSelection; }
    public void Init()
    {
        // Always-active navigation over the level buttons.
        _ui = new UIElementCollection(Buttons, EForeActiveElement.Allways);
        //don't allow to navigate between hovering the same button without actually leaving it first.
        _ui.DisableRepetedNavigation = true;
        _ui.Init();
    }
    public unsafe void StateEnter(EGameState previousState, EGameState currentState)
    {
        var f = Game.Current.ActiveWorld.QuantumGame.Frames.Current;
        var settings = f.RuntimeConfig.RoundSettings;

        _roundMode = settings.RoundMode;

        // Resets the change tracking, so the first StateUpdate treats the frame as new and
        // redraws.
        _lastSelection = -1;
        _lastCursorState = CursorState.Idle;
        _nextState = EGameState.None;

        // Unsubscribed in StateExit.
        EventOnGameStateChange.OnRaisedFromGame += OnGameStateChange;

        var levels = Game.Assets.LevelSettings.Levels;
        var unlockStatus = SaveData.UnlockStatus;

        for (int i = 0; i < Buttons.Length; i++)
        {
            // unlockStatus is indexed by button index, so SaveData.UnlockStatus needs an entry for
            // every button.
            var isActive = LevelSelectionSystem.IsLevelActive(settings, i);

            var isLocked = LevelSelectionSystem.IsLevelLocked(settings, i, unlockStatus[i]);

            // Levels the round settings do not allow are shown inactive, and locked levels show
            // their lock icon.
            Buttons[i].Inactive = isActive == false;
            Buttons[i].ApplySubstyle(UIElementSubstate.Default);
            Buttons[i].Lock.gameObject.SetActive(isLocked);

            UpdateUnselectedButtonDisplay(f, i);
        }

        for (int i = 0; i < DifficultyButtons.Length; i++)
        {
            DifficultyButtons[i].Init();
        }

        if (_roundMode == RoundMode.Championship)
        {
            UpdateTurnMessage(f);
        }

        StartButton.Init();
        // The start button shows unless this is an online OnlineOnly round, and never in
        // StoryPreparation.
        StartButton.gameObject.SetActive((!settings.Online || settings.RoundMode != RoundMode.OnlineOnly) && _roundMode != RoundMode.StoryPreparation );

        _ui.ResetSelection(_roundMode != RoundMode.OnlineOnly);

        TurnBanner.SetActive(_roundMode == RoundMode.Championship);
        CountdownRoot.SetActive(false);
        SelectedLevelPanel.SetActive(_roundMode != RoundMode.OnlineOnly);
        ChampionShipLevelRoot.SetActive(_roundMode == RoundMode.OnlineOnly);
        Description.gameObject.SetActive(_roundMode != RoundMode.StoryPreparation);
        DescripctionReplacementSpace.SetActive(_roundMode == RoundMode.StoryPreparation);
        StoryModeLines.SetActive(_roundMode == RoundMode.StoryPreparation);
        gameObject.SetActive(true);

        // OnlineOnly rounds play the championship reveal; the iterator is only created here and
        // StateUpdate steps it, so no Unity coroutine is started.
        ChampionshipRoundtransition = _roundMode == RoundMode.OnlineOnly ? PlayChampionshipRoundTransition() : null;

        // The modifier prompt is hidden in online matchmaking rounds.
        Modifierprompt.SetActive(!settings.OnlineMatchmaking);
    }

    public unsafe void StateUpdate(UIInput uiInput)
    {
        var world = Game.Current.ActiveWorld;
        var frame = world.QuantumGame.Frames.Current;

        // With mouse input, the pointer position sets the hover index: over level buttons
        // normally, and over difficulty buttons once the interaction is Gameplay. The loops do not
        // break, so if hover areas overlap the highest index wins; with no hit, the previous
        // MouseHoverIndex is written back unchanged.
        if (uiInput.InputType == InputType.Mouse)
        {
            int hoverIndex = Game.Current.UIInput.MouseHoverIndex;
            if (frame.Global->LevelSelection.ButtonInteraction != ButtonInteraction.Gameplay)
            {
                for (int i = 0; i < Buttons.Length; i++)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(Buttons[i].HoverArea, uiInput.MousePosition, Game.Current.References.Camera))
                    {
                        hoverIndex = i;
                    }
                }
            }
            else
            {
                for (int i = 0; i < DifficultyButtons.Length; i++)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(DifficultyButtons[i].HoverArea, uiInput.MousePosition, Game.Current.References.Camera))
                    {
                        hoverIndex = i;
                    }
                }
            }

            Game.Current.UIInput.MouseHoverIndex = hoverIndex;
        }

        // Steps the Quantum world once per StateUpdate; the values below are read through the
        // frame reference taken before this step.
        world.Update(1);

        if (ChampionshipRoundtransition != null)
        {
            // The iterator runs until MoveNext reports the end; each wait inside it yields null
            // until Time.unscaledTime passes the target.
            if (ChampionshipRoundtransition.MoveNext() == false)
            {
                ChampionshipRoundtransition = null;
            }
        }

        var levelselection = frame.Global->LevelSelection;

        // Shows the floor of the fixed-point countdown, so 4.7 displays as 4; once shown, the root
        // stays visible until StateEnter hides it again.
        if (levelselection.CountdownEnabled)
        {
            CountdownRoot.SetActive(true);
            CountdownText.text = FPMath.FloorToInt(levelselection.Countdown).ToStringCached();
        }

        // Redraws only on change; the language check makes the localized texts refresh after a
        // language switch.
        if (levelselection.CurrentSelection != _lastSelection ||
            levelselection.ButtonInteraction != _lastButtonInteration  || 
            levelselection.Cursor != _lastCursorState ||
            levelselection.CurrentDifficultySelection != _lastDifficultySelection || 
            LocalizationManager.CurrentLanguage != _lastLanguage)
        {

            // Level-picking mode: moves the highlight from the previous level to the current one
            // and reacts to cursor transitions.
            if (levelselection.ButtonInteraction != ButtonInteraction.Gameplay)
            {
                if (_lastSelection != -1)
                {
                    OnUnselect(frame, _lastSelection);
                }

                if (levelselection.CurrentSelection != -1)
                {                
                    OnHoverEnter(frame, levelselection.CurrentSelection);
                }

                if (_lastSelection != levelselection.CurrentSelection)
                {
                    Game.PlaySound(Game.Assets.AudioSettings.LevelSelectionSelectLevel);
                }


                // Click and press fire only on the update where the cursor state changes, not for
                // as long as it stays in that state.
                if (_lastCursorState != levelselection.Cursor)
                {
                    switch (levelselection.Cursor)
                    {
                        case CursorState.Click:
                            OnClick(frame, levelselection.CurrentSelection);
                            break;
                        case CursorState.Press:
                            OnPress(levelselection.CurrentSelection);
                            break;
                    }
                }

                UpdateTurnMessage(frame);
            }
            else
            {
                // Gameplay mode, where a difficulty is picked: shows the saved best time for the
                // current level and difficulty. A score of 0 means nothing is saved and clears the
                // texts, and the optional Rank label only shows a fixed placeholder.
                var score = SaveData.GetScore(levelselection.CurrentSelection, levelselection.CurrentDifficultySelection);
                if (score.Score != 0)
                {
                    var time = MathUtil.MinutesSecondsMillisecondsFormat(score.BestTime);
                    BestTime.text = LocalizationManager.GetTranslation("Menu/BestTime", t => time, true, 0, true, false, null);

                    if (Rank != null)
                    {
                        Rank.text = LocalizationManager.GetTranslation("Menu/Rank", t => "--/--", true, 0, true, false, null);
                    }
                }
                else
                {
                    BestTime.text = "";
                    if (Rank != null)
                    {
                        Rank.text = "";
                    }
                }
            }

            for (int i = 0; i < DifficultyButtons.Length; i++)
            {
                var button = DifficultyButtons[i];
                // Only the current difficulty, while in Gameplay mode, gets Hover, or Press when
                // the cursor is not Idle. Every other button is SemiActive if Inactive and Default
                // otherwise; in level-picking mode, for example, all difficulty buttons get
                // SemiActive or Default.
                var state = i != levelselection.CurrentDifficultySelection || levelselection.ButtonInteraction != ButtonInteraction.Gameplay ? button.Inactive ? UIElementState.SemiActive : UIElementState.Default : levelselection.Cursor == CursorState.Idle ? UIElementState.Hover : UIElementState.Press;

                button.ApplyStyle(state);
            }
            BestTime.gameObject.SetActive(levelselection.ButtonInteraction == ButtonInteraction.Gameplay);
            if (Rank != null)
            {
                Rank.gameObject.SetActive(levelselection.ButtonInteraction == ButtonInteraction.Gameplay);
            }

            // Records the drawn values, so the next redraw waits for another change.
            _lastSelection = levelselection.CurrentSelection;
            _lastButtonInteration = levelselection.ButtonInteraction;
            _lastCursorState = levelselection.Cursor;
            _lastDifficultySelection = levelselection.CurrentDifficultySelection; 
            _lastLanguage = LocalizationManager.CurrentLanguage;
        }

        // StateEnter resets this to None, so nothing switches until a target is set.
        if (_nextState != EGameState.None)
        {
            Game.ChangeMainGameState(_nextState);
        }
    }

    public void OnUnselect(Frame f, int index)
    {
        // In Championship rounds the deselected button's unselected display is refreshed before
        // Unselect.
        if (_roundMode == RoundMode.Championship)
        {
            UpdateUnselectedButtonDisplay(f, index);                        
        }
        Buttons[index].Unselect();
    }
    public void OnPress(int index)
    {
        Game.PlaySound(Game.Assets.AudioSettings.MenuPreclick);
        if (_roundMode == RoundMode.OnlineOnly)
        {
            // In OnlineOnly rounds the press enlarges the play label, and OnClick sets the scale
            // back to 1.
            PlayText.transform.SetLocalScale(1.06f);
        }
        else
        {
            StartButton.ApplyStyle(UIElementState.Press);
        }
    }

    public unsafe void OnClick(Frame f, int index)
    {
        var settings = f.Global->LevelSelection;
        // In OnlineOnly rounds the click only plays the sound and restores the play label's scale;
        // otherwise the hover handling runs again for the clicked level.
        if (_roundMode == RoundMode.OnlineOnly)
        {
            Game.PlaySound(Game.Assets.AudioSettings.MenuClick);

            PlayText.transform.SetLocalScale(1);
        }
        else
        {
            OnHoverEnter(f, index);
            Game.PlaySound(Game.Assets.AudioSettings.MenuClick);
        }        
    }

    private unsafe void UpdateTurnMessage(Frame f)
    {
        var teamID = f.Global->LevelSelection.ActiveTeam;
        // ActiveTeam -1 means no team has the turn, and the banner is left as it was.
        if (teamID == -1) return;

        // Without teams, a team ID belongs to a single player, whose censored name and skin color
        // are shown; if no player has it, a grey placeholder name is used.
        if (f.RuntimeConfig.RoundSettings.TeamMode == TeamMode.None)
        {
            if (f.TryGetFirstPlayerWithTeamID(teamID, out Player* player))
            {
                var skin = player->PlayerSkin;
                var playername = QuantumWorld.GetPlayerNameCensored(skin);
                TurnMessageParams.SetParameterValue("PlayerName", playername);
                TurnMessage.color = Game.Assets.ColorSkins[skin.ColorID].Color;
                Debug.Log($"set player {playername} as teamID {teamID}");
            }
            else
            {
                Debug.LogWarning($"Coudn't find player with team ID {teamID}");
                TurnMessageParams.SetParameterValue("PlayerName", ".....");
                TurnMessage.color = Color.grey;
            }
        }
        else
        {
            // With teams, ID 0 is named green and any other ID yellow, and the color is taken from
            // ColorSkins at the team ID.
            var teamName = teamID == 0 ? ScriptLocalization.Menu.TeamGreen : ScriptLocalization.Menu.TeamYellow;            
            TurnMessageParams.SetParameterValue("PlayerName", teamName);
            TurnMessage.color = Game.Assets.ColorSkins[teamID].Color;
        }        

        var banning = f.Global->LevelSelection.Banning;
        // The term switches between the ban prompt and the map prompt, and the name is filled in
        // through the PlayerName parameter.
        TurnMessageLocalize.Term = banning ? "Menu/ChoseBan" : "Menu/ChoseMap";
    }

    /// <summary>
    /// Animates the championship list for the current round and is stepped once per StateUpdate. It
    /// reads PlayedLevels and NumberOfRoundsPlayed from Game.Current.PlayRoundSettings.
    /// PlayedLevels therefore needs an entry for each slot, and roundsPlayed must be below the slot
    /// count, since the slot at roundsPlayed is selected at the end.
    /// </summary>
    public IEnumerator PlayChampionshipRoundTransition()
    {
        var roundSettings = Game.Current.PlayRoundSettings;
        var roundsPlayed = roundSettings.NumberOfRoundsPlayed;
        var uiSettings = Game.Assets.UISettings.LevelSelection;

        PlayText.gameObject.SetActive(false);
        
        // The first round starts the list closed so it can open slot by slot; later rounds start
        // it open.
        var InitialAnimationTrigger = roundsPlayed == 0 ? "InstantClose" : "InstantOpen";
       
        for (int i = 0; i < ChampionShipLevels.Length; i++)
        {                        
            var element = ChampionShipLevels[i];

            var level = Game.Assets.LevelSettings.Levels[roundSettings.PlayedLevels[i]];

            element.PreviewImage.texture = level.PreviewImage;
            element.PreviewImageGrey.texture = level.PreviewImage;
            element.Rank.text = (i+1).ToString();
            element.LevelName.Term = level.DisplayName;

            ((RectTransform)element.transform).anchoredPosition = uiSettings.FirstChampionshipLevelPosition + uiSettings.ChampionshipLevelOffset * i;

            // Slots are placed from FirstChampionshipLevelPosition in steps of
            // ChampionshipLevelOffset, so slot 2 sits two offsets away. The last played slot
            // starts selected, earlier slots deselected and later ones normal: with roundsPlayed
            // 2, slot 0 is deselected, slot 1 selected and slot 2 normal.
            var state = roundsPlayed-1 == i ? "InstantSelect" : roundsPlayed - 1 > i ? "InstantDeselect" : "InstantNormal";
            element.Animation.SetTrigger(state);
            element.Animation.SetTrigger(InitialAnimationTrigger);
        }

        // All level buttons are made inactive; only those in the championship list are enabled
        // again below.
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].Inactive = true;
            Buttons[i].ApplySubstyle(UIElementSubstate.Default);
        }

        var waitEnd = Time.unscaledTime;
        // In later rounds the list appears at once. Played levels' buttons are enabled; the last
        // played one stays Default and active in the navigation, and the others show Selected.
        if (roundsPlayed > 0)
        {         
            for (int i=0;i< ChampionShipLevels.Length;i++)
            {
                var element = Buttons[roundSettings.PlayedLevels[i]];
                element.Inactive = false;

                if (i+1 == roundsPlayed)
                {
                    element.ApplySubstyle(UIElementSubstate.Default);
                    _ui.TrySetElementActive(roundSettings.PlayedLevels[i], true);
                }
                else
                {
                    element.ApplySubstyle(UIElementSubstate.Selected);
                }

                element.RankText.text = (i+1).ToString();
                // i < roundsPlayed gives the grey rank to levels already played; the rest are
                // colored.
                element.RankText.color = i < roundsPlayed? uiSettings.GreyRank : uiSettings.ColoredRank;
            }
        }
        else
        {
            // In the first round, after InitialEnterDelay, each slot opens in turn. Its button is
            // enabled after HoverDelay, and the next slot starts after the rest of
            // SubsequentEnterDelay, so slots are SubsequentEnterDelay apart. The waits use
            // unscaled time, so Time.timeScale does not affect them.
            waitEnd = Time.unscaledTime + uiSettings.InitialEnterDelay;
            while (waitEnd > Time.unscaledTime)
            {
                yield return null;
            }

            for (int i = 0; i < ChampionShipLevels.Length; i++)
            {
                ChampionShipLevels[i].Animation.SetTrigger("Open");

                var element = Buttons[roundSettings.PlayedLevels[i]];
                element.ApplySubstyle(UIElementSubstate.Selected);
                element.RankAnimation.SetTrigger("Open");
                element.RankText.text = (i+1).ToString();
                element.RankText.color = uiSettings.ColoredRank;

                waitEnd = Time.unscaledTime + uiSettings.HoverDelay;
                while (waitEnd > Time.unscaledTime)
                {
                    yield return null;
                }

                element.Inactive = false;                

                Game.PlaySound(Game.Assets.AudioSettings.LevelSelectionChampionshipSelection);

                waitEnd = Time.unscaledTime + uiSettings.SubsequentEnterDelay - uiSettings.HoverDelay;
                while (waitEnd > Time.unscaledTime)
                {
                    yield return null;
                }
            }

        }

        // After SelectionSwapDelay, the slot for the round now being played is selected and its
        // level is made active in the navigation.
        waitEnd = Time.unscaledTime + uiSettings.SelectionSwapDelay;
        while (waitEnd > Time.unscaledTime)
        {
            yield return null;
        }

        //PLAY Selection Animation on new level
        ChampionShipLevels[roundsPlayed].Animation.SetTrigger("Select");


        _ui.TrySetElementActive(roundSettings.PlayedLevels[roundsPlayed], true);
        _ui.Elements[roundSettings.PlayedLevels[roundsPlayed]].ApplySubstyle(UIElementSubstate.Default);

        // From the second round on, the previous slot is deselected and its button shows Selected.
        if (roundsPlayed > 0)
        {
            //Remove old selected level
            ChampionShipLevels[roundsPlayed - 1].Animation.SetTrigger("Deselect");            
            Buttons[roundSettings.PlayedLevels[roundsPlayed - 1]].ApplySubstyle(UIElementSubstate.Selected);
        }


        waitEnd = Time.unscaledTime + uiSettings.InputActivationDelay;
        while (waitEnd > Time.unscaledTime)
        {
            yield return null;
        }

        // The play label appears after InputActivationDelay, and only in offline rounds.
        PlayText.gameObject.SetActive(!roundSettings.Online);
    }

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
        // Detaches the StateEnter handler, then destroys the active world and clears the
        // reference; the null check lets this run when no world exists.
        EventOnGameStateChange.OnRaisedFromGame -= OnGameStateChange;

        Game.Current.ActiveWorld?.Destroy();
        Game.Current.ActiveWorld = null;

        gameObject.SetActive(false);
    }

    public static void GenerateRandomChampionshipLevels(RoundSettings settings)
    {
        //select three random levels
        Quantum.Retimed.Assets.Level[] allLevels = Quantum.GameSettings.Instance.LevelSettings.Levels;
        // Takes the indexes of LevelSettings.Levels in shuffled order and writes the first three
        // into settings.PlayedLevels through ref; PlayChampionshipRoundTransition reads that array
        // slot by slot.
        allLevels
            .SelectIndexes()
            .Shuffle()
            .Range(0, 3)
            .ToArray(ref settings.PlayedLevels);
    }

    public void StateChange(EGameState previouseState, EGameState currentState)
    {
    }

    #endregion
}
