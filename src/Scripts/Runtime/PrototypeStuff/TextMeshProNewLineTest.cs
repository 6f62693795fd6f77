/*
 * Two public methods each put one of two inspector strings into a TextMeshPro label. Right after
 * setting the text, they flip richText off and back on, leaving it at its original value.
 */
using UnityEngine;
using TMPro;

public class TextMeshProNewLineTest : MonoBehaviour
{
  public TextMeshProUGUI TextMeshPro;
  public string Value1;
  public string Value2;

  public void SetValue1()
  {
    TextMeshPro.text = Value1;
    var rt = TextMeshPro.richText;
    TextMeshPro.richText = !rt;
    TextMeshPro.richText = rt;
  }

  public void SetValue2() {
   TextMeshPro.text = Value2;
    var rt = TextMeshPro.richText;
    TextMeshPro.richText = !rt;
    TextMeshPro.richText = rt;
  }
}
