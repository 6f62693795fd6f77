/*
 * Holds the parts of one replay list entry that ReplaySelection fills in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReplaySelectionButton : MonoBehaviour {
  public UIButton Button;
  public RawImage Image;
  public TextMeshProUGUI DurationBackground;
  public TextMeshProUGUI Duration;
  public TextMeshProUGUI Date;

}
