/*
 * Serializable value pairing a 2D position with a float interval.
 */
using System;
using UnityEngine;

[Serializable]
public struct PositionSample {
    public Vector2 Position;
    public float Interval;
}
