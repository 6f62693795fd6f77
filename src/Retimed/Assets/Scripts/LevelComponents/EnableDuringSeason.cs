using Quantum;
using Quantum.Retimed.Assets;
using UnityEngine;

/// <summary>
/// This componenents enables its game object if it is currently the set season.
/// Overlapping seasons are also supported
/// </summary>
public class EnableDuringSeason : MonoBehaviour
{
  public Season Season;

  void Awake()
  {
    // Season is a flag set, so sharing any bit with the current season enables the object.
    gameObject.SetActive((Season & SeasonSettings.CurrentSeason) != 0);
  }
}
