/*
 * 2D geometry built around a monotone-chain convex hull, which the other methods use to drop
 * concave points, read a collider's world-space hull and find the smallest enclosing rectangle; a
 * separate test checks whether a circle fits inside a triangle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Physics2DUtil
{
	public static Vector2[] GetConvexHull(IEnumerable<Vector2> points)
	{
		// Duplicates are removed and points are sorted by x then y; with fewer than three distinct
		// points, those points are returned as they are.
		Vector2[] sorted = points.Distinct().OrderBy(p => p.x).ThenBy(p => p.y).ToArray();
		if (sorted.Length < 3)
			return sorted;
		Vector2[] hull = new Vector2[sorted.Length * 2];
		int k = 0;
		for (int i = 0; i < sorted.Length; i++)
		{
			// Cross ≤ 0 pops right turns and collinear points, so the hull runs counterclockwise
			// and keeps only corners.
			while (k >= 2 && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
				k--;
			hull[k++] = sorted[i];
		}
		for (int i = sorted.Length - 2, lower = k + 1; i >= 0; i--)
		{
			while (k >= lower && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
				k--;
			hull[k++] = sorted[i];
		}
		// The last point pushed repeats the first and is dropped: a unit square's corners, in any
		// input order, come back as (0,0),(1,0),(1,1),(0,1).
		return hull.Take(k - 1).ToArray();
	}

	public static void EliminateConcavePoints(ref Vector2[] points)
	{
		HashSet<Vector2> hull = new HashSet<Vector2>(GetConvexHull(points));
		points = points.Where(hull.Contains).Distinct().ToArray();
	}

	public static Rectangle GetSmallestEnclosingRectangle(Vector2[] hull)
	{
		Rectangle best = new Rectangle();
		float bestArea = float.MaxValue;
		for (int i = 0; i < hull.Length; i++)
		{
			Vector2 edge = hull[(i + 1) % hull.Length] - hull[i];
			if (edge.sqrMagnitude <= 0)
				continue;
			float angle = Mathf.Atan2(edge.y, edge.x);
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 max = new Vector2(float.MinValue, float.MinValue);
			foreach (Vector2 point in hull)
			{
				// Rotating by -angle lays this edge along +x, so the axis-aligned box of the
				// rotated points is the box aligned with that edge.
				Vector2 local = MathUtil.RadRotate(point, -angle);
				min = Vector2.Min(min, local);
				max = Vector2.Max(max, local);
			}
			float area = (max.x - min.x) * (max.y - min.y);
			if (area < bestArea)
			{
				bestArea = area;
				best = new Rectangle
				{
					Center = MathUtil.RadRotate((min + max) / 2, angle),
					Extents = (max - min) / 2,
					Angle = angle
				};
			}
		}
		return best;
	}

	public static Vector2[] GetVerticiesFromPolygonCollider(PolygonCollider2D collider)
	{
		return collider.points.Select(p => (Vector2)collider.transform.TransformPoint(p + collider.offset)).ToArray();
	}

	public static Vector2[] GetConvexVerticiesFromPolygonCollider(PolygonCollider2D collider)
	{
		return GetConvexHull(GetVerticiesFromPolygonCollider(collider));
	}

	public static bool CircleInsideTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 center, float radius)
	{
		// Multiplying by the orientation sign makes inward distances positive for either vertex
		// order; the circle fits when its center is at least radius from every edge line.
		float orientation = Mathf.Sign(Cross(a, b, c));
		return EdgeDistance(a, b, center) * orientation >= radius
			&& EdgeDistance(b, c, center) * orientation >= radius
			&& EdgeDistance(c, a, center) * orientation >= radius;
	}

	static float EdgeDistance(Vector2 from, Vector2 to, Vector2 point)
	{
		return Cross(from, to, point) / (to - from).magnitude;
	}

	static float Cross(Vector2 o, Vector2 a, Vector2 b)
	{
		return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);
	}
}
