// Stand-in for UnityEngine rendering holders: renderers, Material, MaterialPropertyBlock, Shader, Mesh, Sprite.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		public static int PropertyToID(string name)
		{
			if (!_ids.TryGetValue(name, out var id)) _ids[name] = id = _ids.Count + 1;
			return id;
		}

		/// <summary>
		/// Any name yields a shader, created and cached on first request, while Unity returns null
		/// when no shader has that name.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!_shaders.TryGetValue(name, out var shader)) _shaders[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	[Serializable]
	public class MaterialPropertyBlock
	{
		/// <summary>
		/// Values are discarded in this stub, while Unity's property block stores them for
		/// renderers.
		/// </summary>
		public void SetFloat(string name, float value) { }
		public void SetColor(string name, Color value) { }
	}

	public class Material : Object
	{
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
		}

		/// <summary>
		/// Both setters discard their values here; Unity stores them on the material.
		/// </summary>
		public void SetColor(int id, Color value) { }
		public void SetFloat(string name, float value) { }
	}

	public class Renderer : Component
	{
		Material[] _shared = new Material[0];
		bool _instanced;

		public bool enabled = true;
		public int sortingLayerID;
		public int sortingOrder;

		public Material sharedMaterial
		{
			get => _shared.Length > 0 ? _shared[0] : null;
			set { _shared = new[] { value }; _instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get => (Material[]) _shared.Clone();
			set { _shared = (Material[]) value.Clone(); _instanced = false; }
		}

		public Material material
		{
			get => materials.Length > 0 ? _shared[0] : null;
			set => sharedMaterial = value;
		}

		public Material[] materials
		{
			get
			{
				if (_shared.Length == 0) _shared = new[] { new Material(Shader.Find("Default")) };
				if (!_instanced)
				{
					_shared = _shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
					_instanced = true;
				}
				return (Material[]) _shared.Clone();
			}
			set => sharedMaterials = value;
		}

		/// <summary>
		/// Does nothing here; Unity applies the block's values when drawing.
		/// </summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties) { }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		/// <summary>
		/// Weights are discarded here, unlike Unity.
		/// </summary>
		public void SetBlendShapeWeight(int index, float value) { }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];
		public Gradient colorGradient = new Gradient();
		public float widthMultiplier = 1;

		public int positionCount
		{
			get => _positions.Length;
			set => Array.Resize(ref _positions, Math.Max(value, 0));
		}

		public void SetPosition(int index, Vector3 position) => _positions[index] = position;

		public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
	}

	public class Mesh : Object
	{
		List<int[]> _submeshes = new List<int[]> { new int[0] };
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public int vertexCount => vertices.Length;

		public int subMeshCount
		{
			get => _submeshes.Count;
			set { while (_submeshes.Count < value) _submeshes.Add(new int[0]); if (value < _submeshes.Count) _submeshes.RemoveRange(value, _submeshes.Count - value); }
		}

		public int[] GetTriangles(int submesh) => (int[]) _submeshes[submesh].Clone();
		public void SetTriangles(int[] triangles, int submesh) => _submeshes[submesh] = (int[]) triangles.Clone();

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = default; return; }
			var b = new Bounds(vertices[0], Vector3.zero);
			foreach (var v in vertices) b.Encapsulate(v);
			bounds = b;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
	}
}

namespace UnityEngine.Rendering
{
}
