// Stand-in for UnityEngine Transform/RectTransform: hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_pos, m_scale = Vector3.one;
		internal Quaternion m_rot = Quaternion.identity;
		protected Transform() { }
		internal virtual void CopyLocal(Transform t) { t.m_pos = m_pos; t.m_rot = m_rot; t.m_scale = m_scale; }
		internal void CopyTo(Transform t)
		{
			CopyLocal(t); t.m_parent = m_parent; t.m_children = m_children;
			foreach (var c in m_children) c.m_parent = t;
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(this)] = t;
		}
		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			for (var a = p; a != null; a = a.m_parent) if (a == this) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			bool wasActive = m_go.activeInHierarchy;
			var oldRoot = root;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			hasChanged = true;
			if (p != null) p.m_children.Add(this);
			else m_go.m_scene = oldRoot.m_go.m_scene ?? m_go.m_scene;
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (wasActive != m_go.activeInHierarchy) Engine.RefreshTree(this);
		}
		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int index) => m_children[index];
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/'))
			{
				Transform f = null;
				foreach (var c in t.m_children) if (c.m_go.name == part) { f = c; break; }
				if (f == null) return null;
				t = f;
			}
			return t;
		}

		public Vector3 localPosition { get => m_pos; set { m_pos = value; hasChanged = true; } }
		public Quaternion localRotation { get => m_rot; set { m_rot = value.Normalized(); hasChanged = true; } }
		public Vector3 localScale { get => m_scale; set { m_scale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => m_parent == null ? m_pos : m_parent.TransformPoint(m_pos);
			set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_rot : m_parent.rotation * m_rot;
			set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public bool hasChanged { get; set; } = true;
		public Vector3 lossyScale => m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = m_rot * Vector3.Scale(m_scale, p) + m_pos;
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			var v = Quaternion.Inverse(m_rot) * (p - m_pos);
			return new Vector3(Div(v.x, m_scale.x), Div(v.y, m_scale.y), Div(v.z, m_scale.z));
		}
		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_rot * q;
			else rotation = q * rotation;
		}
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100f, 100f);
		internal override void CopyLocal(Transform t)
		{
			base.CopyLocal(t);
			if (t is RectTransform r) { r.m_anchorMin = m_anchorMin; r.m_anchorMax = m_anchorMax; r.m_pivot = m_pivot; r.m_sizeDelta = m_sizeDelta; }
		}
		Rect ParentRect => m_parent is RectTransform p ? p.rect : default;
		Vector2 AnchorRef { get { var pr = ParentRect; return pr.min + Vector2.Scale(pr.size, new Vector2(Mathf.LerpUnclamped(m_anchorMin.x, m_anchorMax.x, m_pivot.x), Mathf.LerpUnclamped(m_anchorMin.y, m_anchorMax.y, m_pivot.y))); } }
		public Vector2 anchoredPosition
		{
			get => (Vector2)m_pos - AnchorRef;
			set { var v = value + AnchorRef; m_pos = new Vector3(v.x, v.y, m_pos.z); }
		}
		/// <summary>
		/// Unlike Unity, setting anchorMin or anchorMax here only stores the value and m_pos stays
		/// where it was, so anchoredPosition reads differently afterwards. Unity instead keeps
		/// anchoredPosition and sizeDelta and moves the local position.
		/// </summary>
		public Vector2 anchorMin { get => m_anchorMin; set => m_anchorMin = value; }
		public Vector2 anchorMax { get => m_anchorMax; set => m_anchorMax = value; }
		public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
		public Rect rect
		{
			get
			{
				var s = m_sizeDelta + Vector2.Scale(ParentRect.size, m_anchorMax - m_anchorMin);
				return new Rect(-Vector2.Scale(s, m_pivot), s);
			}
		}
	}
}
