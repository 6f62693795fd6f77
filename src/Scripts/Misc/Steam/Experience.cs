/*
 * Shows a level number, plus a "+N" text for a positive change only; zero or a negative change
 * clears it.
 */
using TMPro;
using UnityEngine;

public class Experience : MonoBehaviour {
	public TextMeshProUGUI LevelText;
	public TextMeshProUGUI ChangeText;

	public int Level;

	public void SetExperienceLevel(int current, int changed) {
		Level = current;
		LevelText.text = current.ToString();
		ChangeText.text = changed > 0 ? "+" + changed : "";
	}
}
