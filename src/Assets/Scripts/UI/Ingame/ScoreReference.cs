/*
 * Image and text references that together make up one score panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreReference : MonoBehaviour
{
  public Image Color;
  public Image TeamImage;
  public Image CharacterImage;
  public Image InfinityStar;
  public Image[] BOXScores;
  public Image[] Stars;
  public Image[] Heads;
  public TextMeshProUGUI NameText;
  public TextMeshProUGUI ScoreText;
}
