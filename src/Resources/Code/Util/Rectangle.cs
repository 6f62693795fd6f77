/*
 * Oriented rectangle: center, half-sizes and an Angle that Physics2DUtil sets in radians.
 */
using UnityEngine;

public struct Rectangle
{
	public Vector2 Center;
	public Vector2 Extents;
	public float Angle;
}
