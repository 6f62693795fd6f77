/*
 * Holds a UIButton and its Text label for a profile selection entry.
 */
using PC.UI;
using Photon.Deterministic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class ProfilSelectionButton : MonoBehaviour
{
    public UIButton Button;
    public Text Text;
}
