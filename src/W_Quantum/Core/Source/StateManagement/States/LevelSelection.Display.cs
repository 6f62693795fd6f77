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
        var isLocked = LevelSelectionSystem.IsLevelLocked(settings, index, SaveData.UnlockStatus[index]);

        Buttons[index].OnHoverEnter();

        Preview.texture = level.PreviewImage;
        Lock.SetActive(isLocked);
        BanBanner.SetActive(_roundMode == RoundMode.Championship && f.Global->LevelSelection.Banning);
        StoryModeRoot.SetActive(_roundMode == RoundMode.StoryPreparation);
        StartButton.Inactive = isLocked || !LevelSelectionSystem.IsLevelActive(settings, index);
    }

    public void UpdateUnselectedButtonDisplay(Frame f, int index)
    {
        var settings = f.RuntimeConfig.RoundSettings;
        var button = Buttons[index];
        button.Inactive = !LevelSelectionSystem.IsLevelActive(settings, index);
        button.ApplySubstyle(button.Inactive ? UIElementSubstate.Unselected : UIElementSubstate.Default);
    }

    private void OnGameStateChange(EventOnGameStateChange gameStateChange, IDeterministicGame game)
    {
        if (Game.Current.ActiveWorld != null && Game.Current.ActiveWorld.QuantumGame == game)
        {
            _nextState = gameStateChange.NewState;
        }
    }
}
