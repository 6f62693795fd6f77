/*
 * Shows which lobby choices have been made so far by mapping the gameplay selection state to a
 * level from 0 to 4 and revealing one more element per level: the root above 0, the online-mode
 * label above 1, the round-mode label above 2 and the best-of label above 3. Each label's
 * localization term is set on every call, whether or not the label is visible. Reset hides the
 * root.
 */
using UnityEngine;
using I2.Loc;
using Quantum.Retimed.Assets;

namespace Steam
{
  [System.Serializable]
  public struct GameplaySelectionUIReferences
  {
    [UnityEngine.Serialization.FormerlySerializedAs("HostIsSelectingGame")]
    public GameObject Root;
    public Localize OnlineModeText;
    public Localize RoundModeText;
    public Localize BOXText;

    public void OnGameplaySelectionUpdate(GameplaySelection gameplay)
    {
      // States not listed in the switch keep level 0, so the whole panel hides for them, just as
      // it does for PrivateLobby.
      int enabledState = 0;

      switch (gameplay.State)
      {
        case EGameState.PrivateLobby: enabledState = 0; break;
        case EGameState.OnlineModeSelection: enabledState = 1; break;
        case EGameState.RoundModeSelection: enabledState = 2; break;
        // QuickPlay reaches level 2, which shows the online-mode label with the quick play term
        // but not the round mode.
        case EGameState.QuickPlay : enabledState = 2; break;
        case EGameState.BOxSelection: enabledState = 3; break;
        case EGameState.TeamModeSelectionFreeForAll :enabledState = 4; break;
        case EGameState.TeamModeSelectionDuel :enabledState = 4; break;
      }

      Root.SetActive(enabledState > 0);
      OnlineModeText.gameObject.SetActive(enabledState > 1);

      OnlineModeText.Term = gameplay.State == EGameState.QuickPlay ? "Menu/QuickPlay" : "Menu/PrivateMatch";


      RoundModeText.gameObject.SetActive(enabledState > 2);
      // GetRoundModeTerm throws for any round mode outside its four cases, even while this label
      // is hidden.
      RoundModeText.Term = GetRoundModeTerm(gameplay.RoundMode);

      // Needs both level 4 and BestOf; for example, a duel team selection in a championship keeps
      // this label hidden.
      BOXText.gameObject.SetActive(enabledState > 3 && gameplay.RoundMode == RoundMode.BestOf);
      // A target of 1 win maps to BO1 and 2 wins map to BO3. Any other value, including 0 or 3,
      // maps to BO5.
      BOXText.Term = gameplay.BOxTargetRoundWins == 1 ? "Menu/BO1" : (gameplay.BOxTargetRoundWins == 2 ? "Menu/BO3" : "Menu/BO5");

    }

    public static string GetRoundModeTerm(RoundMode mode)
    {
      switch (mode)
      {
        case RoundMode.SingleRound:
          return "Menu/SingleMap";
        case RoundMode.Championship:
          return "Menu/Championship";
        case RoundMode.BestOf:
          return "Menu/Tournament";
        case RoundMode.Story:
          return "Menu/Singleplayer";
        default:
          throw new System.ArgumentOutOfRangeException(nameof(mode), mode, null);
      }
    }

    public void Reset()
    {
      Root.gameObject.SetActive(false);
    }
  }
}
