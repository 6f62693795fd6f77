/*
 * Transform helpers: destroy all children, set a uniform local scale, or change one world
 * coordinate while keeping the others.
 */
using UnityEngine;

public static class TransformUtil
{
	public static void DestroyAllChildren(Transform transform)
	{
		// Object.Destroy is deferred to the end of the frame, so the children still count until
		// then.
		for (int i = transform.childCount - 1; i >= 0; i--)
			Object.Destroy(transform.GetChild(i).gameObject);
	}

	public static void SetLocalScale(this Transform transform, float scale)
	{
		transform.localScale = new Vector3(scale, scale, scale);
	}

	public static void SetXPosition(Transform transform, float x)
	{
		Vector3 position = transform.position;
		position.x = x;
		transform.position = position;
	}

	public static void SetYPosition(Transform transform, float y)
	{
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
	}
}
