/*
 * Component exposing a sprite renderer and a set of line renderers.
 */
using UnityEngine;

public class BulletReference : MonoBehaviour
{
    public SpriteRenderer Renderer;
    public LineRenderer[] LineRenderers;
}
