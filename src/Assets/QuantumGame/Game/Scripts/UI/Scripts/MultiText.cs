/*
 * Keeps a TextMeshPro text and an optional background copy showing the same string, and passes one
 * localization term to whichever Localize components are set. Writes to Text reach every text
 * field that is assigned, while reading Text and Color uses TMPText alone.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class MultiText : MonoBehaviour
{
    public GameObject Root;
    public TextMeshProUGUI TMPText;
    public TextMeshProUGUI TMPBackground;
    public Localize LocalizeText;
    public Localize LocalizeBackground;

    public string Text
    {
        get { return TMPText.text; }
        set { TrySetText(value); }
    }

    public string Term
    {
        set
        {
            if (LocalizeText != null)
                LocalizeText.SetTerm(value);
            if (LocalizeBackground != null)
                LocalizeBackground.SetTerm(value);
        }
    }

    public Color Color
    {
        // Only TMPText changes color; the background text keeps its own.
        get { return TMPText.color; }
        set { TMPText.color = value; }
    }

    public void TrySetText(string text)
    {
        if (TMPText != null)
            TMPText.text = text;
        if (TMPBackground != null)
            TMPBackground.text = text;
    }
}
