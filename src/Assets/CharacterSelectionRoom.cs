/*
 * Holds the references for one character selection slot and toggles its parts. DisplaySkin swaps
 * the join prompt for the selected character's full-body sprite, and the two helpers show or hide
 * the skin and subskin arrow sets.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionRoom : MonoBehaviour
{
	public GameObject JoinText;
	public GameObject PlayerNameBanner;
	public Text PlayerName;
	public UIElementCollection TeamSelection;
	public GameObject TeamSelectionRoot;
	public GameObject CharacterSelection;
	public GameObject[] SkinArrows;
	public GameObject[] SubskinArrows;
	public Image CharacterImage;
	public GameObject DemoLock;
	public Transform SpawnPoint;
	public Pipe Pipe;
	public Transform InstantiatedRoomRoot;
	public GameObject Barrier;
	public GameObject ReadyRoot;
	public Image ReadyBackground;
	public Transform ReadyText;

	/// <summary>
	/// skinID and subskinID index Game.Assets.CharacterSkins and its Subskins directly, so
	/// out-of-range values throw. The image colour is reset to white.
	/// </summary>
	public void DisplaySkin(int skinID, int subskinID, bool showSubskinArrows)
	{
		JoinText.SetActive(false);
		CharacterSelection.SetActive(true);
		ShowSubskinArrows(showSubskinArrows);
		CharacterImage.sprite = Game.Assets.CharacterSkins[skinID].Subskins[subskinID].EntireBody;
		CharacterImage.color = Color.white;
	}

	public void ShowSubskinArrows(bool show)
	{
		for (int i = 0; i < SubskinArrows.Length; ++i)
		{
			SubskinArrows[i].SetActive(show);
		}
	}

	public void ShowSkinArrows(bool show)
	{
		for (int i = 0; i < SkinArrows.Length; ++i)
		{
			SkinArrows[i].SetActive(show);
		}
	}
}
