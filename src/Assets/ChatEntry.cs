/*
 * Inspector references for one chat line's icon, name text and localized text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatEntry : MonoBehaviour
{
	public Image Icon;
	public Text  Name;
	public I2.Loc.Localize   Text;
}
