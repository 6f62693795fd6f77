// Stand-in for UnityEngine core object model: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_nextId;
		internal int m_id = NextId();
		internal static int NextId() => System.Threading.Interlocked.Increment(ref s_nextId);
		internal bool m_destroyed;
		internal string m_name = "";
		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => m_name;
		internal virtual void SetName(string v) => m_name = v;
		/// <summary>
		/// hideFlags is only stored in this stub and nothing reads it, unlike Unity, which uses
		/// these flags to hide objects from the hierarchy or Inspector and to skip them when saving
		/// or unloading.
		/// </summary>
		public HideFlags hideFlags { get; set; }
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => m_id;
		public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.m_destroyed, bn = b is null || b.m_destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.m_destroyed;

		public static void Destroy(Object obj, float t = 0f) => Engine.ScheduleDestroy(obj, t);
		/// <summary>
		/// allowDestroyingAssets is ignored here, so any object is destroyed at once; Unity refuses
		/// to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			go = go.transform.root.gameObject;
			go.m_scene = SceneManager.DontDestroy;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		public static Object FindObjectOfType(Type type) { var a = FindObjectsOfType(type); return a.Length > 0 ? a[0] : null; }
		public static Object[] FindObjectsOfType(Type type)
		{
			var r = new List<Object>();
			foreach (var go in Engine.s_all)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.m_comps) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_comps = new List<Component>();
		internal Transform m_tr;
		internal bool m_activeSelf = true, m_prefab;
		internal SceneData m_scene;
		string m_tag = "Untagged";
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, (Type[])null) { }
		internal GameObject(string name, Type trType, bool raw)
		{
			m_name = name;
			m_prefab = Engine.s_prefabDepth > 0;
			m_scene = m_prefab ? null : SceneManager.Current;
			m_tr = (Transform)Activator.CreateInstance(trType, true);
			m_tr.m_go = this;
			m_comps.Add(m_tr);
			Engine.s_all.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name, components == null ? typeof(Transform) : Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform), true)
		{
			if (components == null) return;
			Engine.s_defer++;
			try { foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t); }
			finally { Engine.EndDefer(); }
		}
		public Transform transform => m_tr;
		public GameObject gameObject => this;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && !m_prefab && !m_destroyed && (m_tr.m_parent == null || m_tr.m_parent.m_go.activeInHierarchy);
		internal bool ActiveChain => m_activeSelf && !m_destroyed && (m_tr.m_parent == null || m_tr.m_parent.m_go.ActiveChain);
		/// <summary>
		/// Any int is stored as the layer here, whereas Unity only accepts layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// The setter stores any string, so an undefined tag gives no error in this stub; Unity
		/// throws a UnityException when the tag is not defined in the tag manager.
		/// </summary>
		public string tag { get => m_tag; set => m_tag = value; }
		public bool CompareTag(string t) => m_tag == t;
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			Engine.RefreshTree(m_tr);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(m_tr)) return m_tr;
				var nt = (Transform)Activator.CreateInstance(type, true);
				m_tr.CopyTo(nt);
				nt.m_go = this;
				m_comps[m_comps.IndexOf(m_tr)] = nt;
				m_tr.m_destroyed = true;
				m_tr = nt;
				return nt;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { r.m_Type0, r.m_Type1 }) if (t != null && GetComponent(t) == null) AddComponent(t);
			var c = (Component)Activator.CreateInstance(type, true);
			Engine.InitSerializedFields(c);
			c.m_go = this;
			m_comps.Add(c);
			Engine.Refresh(c);
			return c;
		}
		public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (var c in m_comps.ToArray())
					if (c is MonoBehaviour && !c.m_destroyed && Engine.FindMethod(c.GetType(), methodName, false) != null) { received = true; Engine.CallMessage(c, methodName); }
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
		}
		internal static bool Match(Component c, Type t) => !c.m_destroyed && t.IsInstanceOfType(c);
		public T GetComponent<T>() { foreach (var c in m_comps) if (c is T t && !c.m_destroyed) return t; return default; }
		public Component GetComponent(Type type) { foreach (var c in m_comps) if (Match(c, type)) return c; return null; }
		public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in m_comps) if (c is T t && !c.m_destroyed) results.Add(t); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(m_tr, includeInactive, l, true); return l.Count > 0 ? l[0] : default; }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(m_tr, includeInactive, l, false); return l.ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(m_tr, includeInactive, result, false); }
		public T GetComponentInParent<T>(bool includeInactive = false) { var a = GetComponentsInParent<T>(includeInactive); return a.Length > 0 ? a[0] : default; }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			for (var t = m_tr; t != null; t = t.m_parent)
				if (includeInactive || t.m_go.ActiveChain) foreach (var c in t.m_go.m_comps) if (c is T x && !c.m_destroyed) l.Add(x);
			return l.ToArray();
		}
		static bool Collect<T>(Transform t, bool inactive, List<T> l, bool first, Type type = null)
		{
			if (!inactive && !t.m_go.ActiveChain) return false;
			foreach (var c in t.m_go.m_comps)
				if (!c.m_destroyed && (type == null ? c is T : type.IsInstanceOfType(c))) { l.Add((T)(object)c); if (first) return true; }
			foreach (var ch in t.m_children) if (Collect(ch, inactive, l, first, type)) return true;
			return false;
		}
	}

	public class Component : Object
	{
		internal GameObject m_go;
		internal bool m_awoken, m_live, m_started, m_pending, m_queued;
		internal override string GetName() => m_go != null ? m_go.name : m_name;
		internal override void SetName(string v) { if (m_go != null) m_go.name = v; else m_name = v; }
		public GameObject gameObject => m_go;
		public Transform transform => m_go?.m_tr;
		public bool CompareTag(string t) => m_go.CompareTag(t);
		public T GetComponent<T>() => m_go.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>(bool includeInactive = false) => m_go.GetComponentInParent<T>(includeInactive);
		public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.SendMessage(methodName, options);
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; if (m_go != null) Engine.Refresh(this); }
		}
		public bool isActiveAndEnabled => m_enabled && m_go != null && m_go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.InitSerializedFields(so);
			Engine.CallMessage(so, "Awake");
			Engine.CallMessage(so, "OnEnable");
			return so;
		}
	}
}
