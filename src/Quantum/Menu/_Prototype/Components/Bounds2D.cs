/*
 * Axis-aligned 2D box kept as a center and a half-size.
 */
using System;
using UnityEngine;

[Serializable]
public struct Bounds2D
{
	public Vector2 Center;
	public Vector2 Extents;

	public Vector2 Min => Center - Extents;
	public Vector2 Max => Center + Extents;

	public Bounds2D(Transform transform)
	{
		Vector2 a = transform.position;
		Vector2 b = a;
		// A plain Transform yields a zero-size box at its position. A RectTransform instead maps
		// its rect's min and max corners to world space.
		if (transform is RectTransform rectTransform)
		{
			Rect rect = rectTransform.rect;
			a = transform.TransformPoint(rect.min);
			b = transform.TransformPoint(rect.max);
		}

		// Taking min and max per axis keeps the extents non-negative when a flip swaps the
		// corners.
		Vector2 min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
		Vector2 max = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		Center = (min + max) * 0.5f;
		Extents = (max - min) * 0.5f;
	}
}
