/*
 * Init keeps the object active only when ExhibitionMode matches ActiveInExhibitionMode.
 */
using UnityEngine;

public class UserSettingsOnly : MonoBehaviour
{
	public bool ActiveInExhibitionMode;

	public void Init()
	{
		gameObject.SetActive(UserSettings.ExhibitionMode == ActiveInExhibitionMode);
	}
}
