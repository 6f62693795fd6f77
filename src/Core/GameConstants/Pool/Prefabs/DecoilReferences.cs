/*
 * Component exposing a background and a foreground sprite renderer.
 */
using UnityEngine;

public class DecoilReferences : MonoBehaviour
{
    public SpriteRenderer Background;
    public SpriteRenderer Foreground;
}
