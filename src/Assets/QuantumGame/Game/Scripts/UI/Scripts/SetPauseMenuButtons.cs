/*
 * When a pause page opens, shows or hides its button groups from the current round settings. It
 * also marks the change character button inactive unless the overlay player has a local selection.
 */
using System;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using Quantum.Retimed.Prototypes;
using I2.Loc;
using TalraDor.Linq;
using UnityEngine;

public class SetPauseMenuButtons : MonoBehaviour
{
    public GameObject[] MainMenuButtons;
    public GameObject[] LeaveButtons;
    public GameObject[] LevelSelectionButtons;
    public GameObject[] RetryButtons;
    
    public UIButton ChangeCharacterButton;

    public void OnStateEnter()
    {
        var roundSettings = Game.Current.PlayRoundSettings;
        var localMatch = roundSettings.LevelMode == LevelMode.LocalMatch;
        
        // Main menu buttons show only outside local matches, and leave buttons only in them.
        MainMenuButtons.ForEach(localMatch, (o, g) => g.SetActive(!o));
        LeaveButtons.ForEach(localMatch, (o, g) => g.SetActive(o));

        // Level selection buttons show in story mode or single-round mode; retry buttons show only
        // in story mode.
        LevelSelectionButtons.ForEach(roundSettings.StoryMode || roundSettings.RoundMode == RoundMode.SingleRound, 
            (active, g) => g.SetActive(active));

        RetryButtons.ForEach(roundSettings.StoryMode, (active, g) => g.SetActive(active));
        
        var selections = Game.Current.References.CharacterSelection.PlayerSelections;
        if (ChangeCharacterButton != null)
        {
            // ActiveOverlayPlayer.id is read for each local selection checked, so the overlay
            // player must be set before this runs whenever a local selection exists.
            ChangeCharacterButton.Inactive = !Array.Exists(selections, p =>
                p.IsLocal && p.Setting.DeviceIndex == Game.Current.ActiveOverlayPlayer.id);
        }
    }
}
