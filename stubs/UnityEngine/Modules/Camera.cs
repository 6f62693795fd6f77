// Stand-in for UnityEngine.Camera (orthographic view maths, Render clears its target texture), GL, GUI, GUIContent, GUIUtility, RectTransformUtility.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public float depth;
		public RenderTexture targetTexture;
		float? _aspect;

		/// <summary>
		/// Falls back to the lowest-depth active camera when none is tagged MainCamera, where Unity
		/// returns null.
		/// </summary>
		public static Camera main
		{
			get
			{
				var cameras = Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray();
				return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public float aspect
		{
			get => _aspect ?? (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1);
			set => _aspect = value;
		}

		/// <summary>
		/// Always uses orthographic projection; Unity also handles perspective cameras, which this
		/// ignores.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 position) =>
			transform.position + transform.rotation * new Vector3((position.x - 0.5f) * 2 * orthographicSize * aspect, (position.y - 0.5f) * 2 * orthographicSize, position.z);

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x / (2 * orthographicSize * aspect) + 0.5f, local.y / (2 * orthographicSize) + 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			var p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			var p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

		/// <summary>
		/// Only fills the target texture with backgroundColor and draws no scene, unlike Unity.
		/// </summary>
		public void Render()
		{
			if (targetTexture == null) return;
			for (int y = 0; y < targetTexture.height; y++)
			for (int x = 0; x < targetTexture.width; x++)
				targetTexture.SetPixel(x, y, backgroundColor);
		}
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1)
		{
			var target = RenderTexture.active;
			if (!clearColor || target == null) return;
			for (int y = 0; y < target.height; y++)
			for (int x = 0; x < target.width; x++)
				target.SetPixel(x, y, backgroundColor);
		}
	}

	public class GUIContent
	{
		public string tooltip;
		public GUIContent() { }
	}

	public static class GUI
	{
		public static Color color = Color.white;
		public static void Label(Rect position, string text) { }
	}

	public static class GUIUtility
	{
		public static string systemCopyBuffer = "";
	}

	public static class RectTransformUtility
	{
		static Vector3 ToWorld(Vector2 screenPoint, Camera cam) => cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3) screenPoint;

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
			rect.rect.Contains((Vector2) rect.InverseTransformPoint(ToWorld(screenPoint, cam)));

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(ToWorld(screenPoint, cam));
			return true;
		}
	}
}
