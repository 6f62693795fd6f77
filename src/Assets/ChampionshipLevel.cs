/*
 * Inspector references for a level entry's animator, two preview images, rank text and localized
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChampionshipLevel : MonoBehaviour
{
	public Animator Animation;
	public RawImage PreviewImage;
	public RawImage PreviewImageGrey;
	public TMPro.TextMeshProUGUI Rank;
	public I2.Loc.Localize LevelName;
}
