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

		public static Shader Find(string name)
		{
			if (!_shaders.TryGetValue(name, out var shader)) _shaders[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	[Serializable]
	public class MaterialPropertyBlock
	{
		internal Dictionary<int, float> Floats = new Dictionary<int, float>();
		internal Dictionary<int, Color> Colors = new Dictionary<int, Color>();

		public bool isEmpty => Floats.Count == 0 && Colors.Count == 0;
		public void SetFloat(string name, float value) => Floats[Shader.PropertyToID(name)] = value;
		public void SetFloat(int id, float value) => Floats[id] = value;
		public void SetColor(string name, Color value) => Colors[Shader.PropertyToID(name)] = value;
		public void SetColor(int id, Color value) => Colors[id] = value;
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => Floats.TryGetValue(id, out var v) ? v : 0;
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int id) => Colors.TryGetValue(id, out var v) ? v : default;
		public void Clear() { Floats.Clear(); Colors.Clear(); }

		internal void CopyTo(MaterialPropertyBlock other)
		{
			other.Floats = new Dictionary<int, float>(Floats);
			other.Colors = new Dictionary<int, Color>(Colors);
		}
	}

	public class Material : Object
	{
		readonly MaterialPropertyBlock _values = new MaterialPropertyBlock();
		readonly Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();
		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			source._values.CopyTo(_values);
			_textures = new Dictionary<int, Texture>(source._textures);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public bool HasProperty(string name) => _values.Floats.ContainsKey(Shader.PropertyToID(name)) || _values.Colors.ContainsKey(Shader.PropertyToID(name)) || _textures.ContainsKey(Shader.PropertyToID(name));
		public void SetColor(string name, Color value) => _values.SetColor(name, value);
		public void SetColor(int id, Color value) => _values.SetColor(id, value);
		public Color GetColor(string name) => _values.Colors.TryGetValue(Shader.PropertyToID(name), out var c) ? c : Color.white;
		public Color GetColor(int id) => _values.Colors.TryGetValue(id, out var c) ? c : Color.white;
		public void SetFloat(string name, float value) => _values.SetFloat(name, value);
		public void SetFloat(int id, float value) => _values.SetFloat(id, value);
		public float GetFloat(string name) => _values.GetFloat(name);
		public float GetFloat(int id) => _values.GetFloat(id);
		public void SetTexture(string name, Texture value) => _textures[Shader.PropertyToID(name)] = value;
		public Texture GetTexture(string name) => _textures.TryGetValue(Shader.PropertyToID(name), out var t) ? t : null;
	}

	public class Renderer : Component
	{
		Material[] _shared = new Material[0];
		bool _instanced;
		readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

		public bool enabled = true;
		public int sortingLayerID;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool isVisible => enabled && gameObject.activeInHierarchy;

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

		public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(_block);
		public void GetPropertyBlock(MaterialPropertyBlock properties) => _block.CopyTo(properties);
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> _weights = new Dictionary<int, float>();
		public Mesh sharedMesh;
		public void SetBlendShapeWeight(int index, float value) => _weights[index] = value;
		public float GetBlendShapeWeight(int index) => _weights.TryGetValue(index, out var v) ? v : 0;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[0];
		public Gradient colorGradient = new Gradient();
		public float widthMultiplier = 1;
		public bool useWorldSpace = true;

		public int positionCount
		{
			get => _positions.Length;
			set => Array.Resize(ref _positions, Math.Max(value, 0));
		}

		public void SetPosition(int index, Vector3 position) => _positions[index] = position;
		public Vector3 GetPosition(int index) => _positions[index];

		public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));

		public int GetPositions(Vector3[] positions)
		{
			int n = Math.Min(positions.Length, _positions.Length);
			Array.Copy(_positions, positions, n);
			return n;
		}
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

		public int[] triangles
		{
			get => _submeshes.SelectMany(t => t).ToArray();
			set => _submeshes = new List<int[]> { (int[]) value.Clone() };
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

		public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
	}
}

namespace UnityEngine.Rendering
{
}
