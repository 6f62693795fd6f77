/*
 * Holds the UI references for one player's round score: name, character root, score, additional
 * score with its root and background, background, bridge and BOxPoints images.
 */
using PC.UI;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class RoundScore : MonoBehaviour
{
    public TextMeshProUGUI Name;
    public Transform CharacterRoot;

    public RectTransform ScoreRoot;
    public TextMeshProUGUI Score;
    
    public RectTransform AdditionalScoreRoot;
    public Image AdditionalScoreBackground;
    public TextMeshProUGUI AdditionalScore;
    
    public Image Background;
    public Image Bridge;
    
    public Image[] BOxPoints;
}
