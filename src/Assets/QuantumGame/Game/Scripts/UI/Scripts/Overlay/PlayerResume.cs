/*
 * Holds one player's resume entry: enabled and disabled head images, plus disconnected and ready
 * labels.
 */
using I2.Loc;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class PlayerResume : MonoBehaviour
{
    public Image HeadEnabled;
    public Image HeadDisabled;

    public TextMeshProUGUI LabelDisconnected;
    public TextMeshProUGUI LabelReady;
}
