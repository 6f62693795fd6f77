/*
 * Display side of the level selection screen, read from the frame's LevelSelection global state
 * and round settings. OnHoverEnter fills the preview, lock, banners and button availability for
 * one level index; UpdateUnselectedButtonDisplay greys out banned or inactive levels.
 * OnGameStateChange reacts only for the active world's game, copying the chosen level and
 * difficulty into the play settings when play begins and recording the next state.
 */
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Systems;

public partial class LevelSelection
{
    public unsafe void OnHoverEnter(Frame f, int index)
    {
        var settings = f.RuntimeConfig.RoundSettings;
        var level = Game.Assets.LevelSettings.Levels[index];
        var unlockStatus = SaveData.UnlockStatus[index];
        var isLocked = LevelSelectionSystem.IsLevelLocked(settings, index, unlockStatus);

        Buttons[index].OnHoverEnter();

        Preview.texture = level.PreviewImage;
        Description.Term = level.DisplayName;
        Lock.SetActive(isLocked);
        BanBanner.SetActive(_roundMode == RoundMode.Championship && f.Global->LevelSelection.Banning);
        StoryModeRoot.SetActive(_roundMode == RoundMode.StoryPreparation);
        // Start stays unavailable for a locked level and for one the round settings mark as not
        // active.
        StartButton.Inactive = isLocked || !LevelSelectionSystem.IsLevelActive(settings, index);

        for (int i = 0; i < DifficultyButtons.Length; i++)
        {
            // Difficulty i stays available up to the level's unlock status; status 1 enables
            // difficulties 0 and 1 and disables 2 and above.
            DifficultyButtons[i].Inactive = i > unlockStatus;
        }
    }

    public unsafe void UpdateUnselectedButtonDisplay(Frame f, int index)
    {
        var settings = f.RuntimeConfig.RoundSettings;
        var button = Buttons[index];
        // BannedLevels holds one bit per level index; level 3 counts as banned when the bit with
        // value 8 is set.
        var banned = (f.Global->LevelSelection.BannedLevels & (1 << index)) != 0;
        button.Inactive = banned || !LevelSelectionSystem.IsLevelActive(settings, index);
        button.ApplySubstyle(button.Inactive ? UIElementSubstate.Unselected : UIElementSubstate.Default);
    }

    private unsafe void OnGameStateChange(EventOnGameStateChange gameStateChange, IDeterministicGame game)
    {
        if (Game.Current.ActiveWorld != null && Game.Current.ActiveWorld.QuantumGame == game)
        {
            if (gameStateChange.NewState == EGameState.Play)
            {
                var selection = Game.Current.ActiveWorld.QuantumGame.Frames.Current.Global->LevelSelection;
                var settings = Game.Current.PlayRoundSettings;
                settings.LevelIndex = selection.CurrentSelection;
                settings.StoryModeDifficulty = selection.CurrentDifficultySelection;
                settings.CharacterSelection = false;
            }
            _nextState = gameStateChange.NewState;
        }
    }
}
