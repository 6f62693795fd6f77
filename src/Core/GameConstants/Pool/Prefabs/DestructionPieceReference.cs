/*
 * Component exposing one mesh filter and one mesh renderer.
 */
using UnityEngine;

public class DestructionPieceReference : MonoBehaviour
{
    public MeshFilter Filter;
    public MeshRenderer Renderer;
}
