/*
 * Unity mesh helpers: extract one submesh as its own mesh, recenter a mesh on its bounds while
 * shifting the transform to match, and build a polygon collider from the convex hull of submesh 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Extensions
{
	public static bool Contains(int[] array, int value)
	{
		return ArrayUtil.ContainsNonAlloc(array, value);
	}

	public static Mesh GetSubmesh(this Mesh mesh, int index)
	{
		int[] triangles = mesh.GetTriangles(index);
		int[] used = triangles.Distinct().ToArray();
		Vector3[] vertices = mesh.vertices;
		Vector2[] uv = mesh.uv;
		// Renumbers vertices by first use: triangles [5,2,5,9] give used [5,2,9] and map 5→0, 2→1,
		// 9→2.
		Dictionary<int, int> newIndex = used.Select((vertex, i) => (vertex, i)).ToDictionary(p => p.vertex, p => p.i);
		Mesh submesh = new Mesh { vertices = used.Select(i => vertices[i]).ToArray(), uv = uv.Length == 0 ? uv : used.Select(i => uv[i]).ToArray() };
		submesh.SetTriangles(triangles.Select(i => newIndex[i]).ToArray(), 0);
		submesh.RecalculateBounds();
		return submesh;
	}

	public static Vector3 RepositionToOrigin(this MeshFilter filter)
	{
		// MeshFilter.mesh gives this filter its own mesh instance, so other users of a shared mesh
		// are not moved.
		Mesh mesh = filter.mesh;
		mesh.RecalculateBounds();
		Vector3 offset = mesh.bounds.center;
		mesh.vertices = mesh.vertices.Select(v => v - offset).ToArray();
		mesh.RecalculateBounds();
		filter.transform.localPosition += offset;
		return offset;
	}

	public static PolygonCollider2D AddPolygonCollider2D(this GameObject gameObject, Mesh mesh, Vector3 offset, int simplification, int minPoints)
	{
		Vector2[] hull = Physics2DUtil.GetConvexHull(mesh.GetTriangles(0).Select(i => (Vector2)mesh.vertices[i]));
		int step = simplification + 1;
		// Keeps every (simplification+1)th hull point only if enough remain: 20 points with
		// simplification 1 keep indexes 0,2,…,18 when minPoints is at most 10.
		if (step > 1 && hull.Length / step >= minPoints)
			hull = hull.Where((p, i) => i % step == 0).ToArray();
		PolygonCollider2D collider = gameObject.AddComponent<PolygonCollider2D>();
		collider.points = hull;
		return collider;
	}
}
