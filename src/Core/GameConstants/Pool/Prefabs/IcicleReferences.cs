/*
 * Component exposing a droppable transform, a sprite, a growth animation, and the root,
 * rigidbodies and renderers of the broken state.
 */
using Spine.Unity;
using UnityEngine;

public class IcicleReferences : MonoBehaviour
{
    public Transform Droppable;
    public SpriteRenderer Renderer;
    public SkeletonAnimation GrowthAnimation;
    public GameObject BrokenRoot;
    public Rigidbody2D[] BrokenRigidbodies;
    public SpriteRenderer[] BrokenRenderers;
}
