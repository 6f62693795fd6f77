/*
 * Inspector settings for a debug overlay: a show flag, colours and layout constants.
 */
using UnityEngine;

public class Debug_Overlay : MonoBehaviour
{
    public bool ShowDebug;
    public Color BackGroundColor;
    public Color TextColor;

    public const float LINE_HEIGHT = 20f;
    public const float INDENT = 20f;
    public const float COLLOM_SPACE = 40f;
    public const int ERROR_LINE_NUMBER = 3;
}
