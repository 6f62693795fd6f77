/*
 * Scene references shared by every selection screen: the rooms, the info and countdown UI, level
 * references and the two gate ambients.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class CharacterSelectionShared : MonoBehaviour
{
 	public GameObject InfoBanner;
	public Localize BannerText;

	public GameObject CountdownRoot;
	public TextMeshProUGUI CountdownText;

	public CharacterSelectionRoom[] SelectionRooms;
	public LevelReferences References;
        
	public AudioSource GateClosedAmbient;
	public AudioSource GateOpenAmbient;
	public float AmbientVolume;
}
