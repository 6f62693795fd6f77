/*
 * UIElement variant that adds a lock object, rank text and rank animator.
 */
using TMPro;
using UnityEngine;

public class LevelSelectionButton : UIElement
{
    public GameObject Lock;
    public TextMeshProUGUI RankText;
    public Animator RankAnimation;
}
