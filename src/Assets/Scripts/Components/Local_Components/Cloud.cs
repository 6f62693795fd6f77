/*
 * Local component holding a cloud's transform, speed and cached half-width.
 */
using UnityEngine;

[System.Serializable]
[LocalComponent]
public class Cloud
{
    public Transform Transform;
    public float Speed;
    [HideInInspector]
    public float HalfWidth;
}
