/*
 * Component exposing a single root Transform.
 */
using UnityEngine;

public class MovingPlatformReference : MonoBehaviour
{
    public Transform Root;
}
