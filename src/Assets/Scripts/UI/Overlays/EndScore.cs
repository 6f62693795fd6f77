/*
 * Holds references for one player's score entry: body and head roots, rank, name, side layout and
 * killed-head images.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndScore : MonoBehaviour {
  public Transform PlayerBodyRoot;
  public Transform PlayerHeadRoot;
  public TMPro.TextMeshProUGUI Rank;
  public Text Name;
  public LayoutElement LeftSide;
  public Image[] KilledHeads;

  [System.NonSerialized]
  public int KillHeadsDisplayed;
}
