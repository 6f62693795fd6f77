/*
 * Holds a row's label and the buttons that show one binding each.
 */
using UnityEngine;

public class ButtonRemapRow : MonoBehaviour
{
    public MultiText Label;
    public UIButton[] Buttons;
}
