/*
 * Inspector values for a frame display: a show flag and a frame count.
 */
using UnityEngine;

public class Debug_FrameDisplay : MonoBehaviour
{
    public bool ShowFrames;
    public int FrameCount;
}
