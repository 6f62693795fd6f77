// Stand-in for the Unity player loop: frame loop (with OnGUI), message dispatch, coroutines, Instantiate cloning, deferred Destroy.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float m_seconds; public WaitForSeconds(float seconds) => m_seconds = seconds; }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal float m_until;
		internal int m_frame;
		internal bool m_done, m_stopped;
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		internal void Complete() => isDone = true;
	}

	public static class Engine
	{
		internal static readonly List<GameObject> s_all = new List<GameObject>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static int s_defer, s_prefabDepth;
		static readonly List<Component> s_deferred = new List<Component>(), s_startQueue = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_methods = new Dictionary<(Type, string, bool), MethodInfo>();
		static readonly HashSet<Type> s_core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(object) };
		public static bool QuitRequested { get; internal set; }
		public static int ExceptionCount { get; private set; }

		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			SceneManager.ProcessPending();
			int steps = 0;
			// Catch-up is capped at ten fixed steps per frame and any time left over is dropped;
			// Unity bounds catch-up through Time.maximumDeltaTime instead.
			while (Time.s_fixedAccum >= Time.fixedDeltaTime && steps++ < 10)
			{
				Time.s_fixedAccum -= Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				RunStarts();
				Broadcast("FixedUpdate");
			}
			if (steps >= 10) Time.s_fixedAccum = 0f;
			RunStarts();
			Broadcast("Update");
			RunCoroutines(false);
			Broadcast("LateUpdate");
			// OnGUI runs once per frame here; Unity calls it at least twice per frame, for the
			// layout and repaint events, and again for each input event.
			Broadcast("OnGUI");
			RunCoroutines(true);
			SceneManager.CompleteActivated();
			ProcessDestroys();
		}

		public static void Reset()
		{
			foreach (var go in s_all.ToArray()) if (!go.m_destroyed && go.m_tr.m_parent == null) DestroyNow(go);
			s_all.Clear(); s_coroutines.Clear(); s_deferred.Clear(); s_startQueue.Clear(); s_destroyQueue.Clear();
			s_defer = s_prefabDepth = 0;
			QuitRequested = false;
			ExceptionCount = 0;
			SceneManager.ResetAll();
			Input.ResetAll();
			Time.ResetAll();
		}

		public static T Prefab<T>(Func<T> build)
		{
			s_prefabDepth++; s_defer++;
			try { return build(); }
			finally { s_prefabDepth--; EndDefer(); }
		}

		internal static void BeginDefer() => s_defer++;
		internal static void EndDefer()
		{
			if (--s_defer > 0) return;
			var l = s_deferred.ToArray();
			s_deferred.Clear();
			foreach (var c in l) c.m_pending = false;
			foreach (var c in l) Refresh(c);
		}

		internal static void RefreshTree(Transform t)
		{
			foreach (var c in t.m_go.m_comps.ToArray()) Refresh(c);
			foreach (var ch in t.m_children.ToArray()) RefreshTree(ch);
		}

		internal static void Refresh(Component c)
		{
			if (s_defer > 0) { if (!c.m_pending) { c.m_pending = true; s_deferred.Add(c); } return; }
			if (c.m_destroyed || c.m_go == null) return;
			bool act = c.m_go.activeInHierarchy;
			if (act && !c.m_awoken)
			{
				c.m_awoken = true;
				CallMessage(c, "Awake");
				if (c.m_destroyed) return;
				act = c.m_go.activeInHierarchy;
			}
			bool want = act && (!(c is Behaviour b) || b.m_enabled);
			if (want && !c.m_live)
			{
				c.m_live = true;
				CallMessage(c, "OnEnable");
				if (!c.m_started && !c.m_queued) { c.m_queued = true; s_startQueue.Add(c); }
			}
			else if (!want && c.m_live) { c.m_live = false; CallMessage(c, "OnDisable"); }
			if (!act && c.m_awoken && c is MonoBehaviour) foreach (var co in s_coroutines) if (co.m_owner == c) co.m_stopped = true;
		}

		static void RunStarts()
		{
			while (s_startQueue.Count > 0)
			{
				var l = s_startQueue.ToArray();
				s_startQueue.Clear();
				foreach (var c in l)
				{
					c.m_queued = false;
					if (c.m_destroyed || c.m_started || !c.m_live) continue;
					c.m_started = true;
					if (CallMessage(c, "Start") is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
				}
			}
		}

		public static readonly Dictionary<Type, int> ScriptExecutionOrder = new Dictionary<Type, int>();

		static void Broadcast(string message)
		{
			var calls = new List<Component>();
			foreach (var go in s_all.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.m_comps) if (FindMessage(c.GetType(), message) != null) calls.Add(c);
			}
			foreach (var c in ScriptExecutionOrder.Count == 0 ? (IEnumerable<Component>)calls : System.Linq.Enumerable.OrderBy(calls, c => ScriptExecutionOrder.TryGetValue(c.GetType(), out var o) ? o : 0))
				if (c.m_live && c.m_started && !c.m_destroyed && c.m_go.activeInHierarchy) CallMessage(c, message);
		}

		internal static void BroadcastAll(string message, object arg = null)
		{
			foreach (var go in s_all.ToArray())
				if (!go.m_destroyed && !go.m_prefab)
					foreach (var c in go.m_comps.ToArray()) if (c.m_awoken && !c.m_destroyed) CallMessage(c, message, arg, arg != null);
		}

		internal static MethodInfo FindMethod(Type type, string name, bool withArg = true)
		{
			if (s_methods.TryGetValue((type, name, withArg), out var m)) return m;
			for (var t = type; t != null && !s_core.Contains(t) && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = mi.GetParameters().Length;
					if (mi.Name != name || mi.IsGenericMethodDefinition || n > (withArg ? 1 : 0)) continue;
					if (m == null || n == 1) m = mi;
				}
			return s_methods[(type, name, withArg)] = m;
		}
		static MethodInfo FindMessage(Type type, string name) => FindMethod(type, name, false);

		internal static object CallMessage(Object target, string name, object arg = null, bool withArg = false)
		{
			var m = FindMethod(target.GetType(), name, withArg);
			if (m == null) return null;
			try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { ExceptionCount++; Debug.LogException(e.InnerException ?? e); return null; }
		}


		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.m_go == null || !owner.m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.m_frame = Time.frameCount;
			while (true)
			{
				if (co.m_stopped || co.m_owner.m_destroyed) { co.m_done = true; return; }
				var top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { ExceptionCount++; Debug.LogException(e); co.m_done = true; return; }
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { co.m_done = true; return; }
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator e2) { co.m_stack.Push(e2); continue; }
				co.m_wait = cur;
				if (cur is WaitForSeconds w) co.m_until = Time.time + w.m_seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var w = co.m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine c) return c.m_done || c.m_stopped;
			if (w is AsyncOperation op) return op.isDone;
			if (co.m_frame == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_until;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_stopped || co.m_owner.m_destroyed) { co.m_done = true; continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
			s_coroutines.RemoveAll(c => c.m_done || c.m_stopped);
		}

		internal static void ScheduleDestroy(Object o, float t)
		{
			if (o is null || o.m_destroyed) return;
			s_destroyQueue.Add(new KeyValuePair<Object, float>(o, t > 0f ? Time.time + t : float.MinValue));
		}

		static void ProcessDestroys()
		{
			foreach (var kv in s_destroyQueue.ToArray())
				if (kv.Value <= Time.time) { s_destroyQueue.Remove(kv); DestroyNow(kv.Key); }
			s_all.RemoveAll(g => g.m_destroyed);
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.m_destroyed) return;
			// A Transform passed in takes its whole GameObject with it; Unity refuses to destroy a
			// Transform and logs an error instead.
			if (o is GameObject go)
			{
				var p = go.m_tr.m_parent;
				DestroyTree(go.m_tr);
				if (p != null) p.m_children.Remove(go.m_tr);
			}
			else if (o is Transform t) DestroyNow(t.m_go);
			else if (o is Component c) { Kill(c); c.m_go?.m_comps.Remove(c); }
			else
			{
				if (o is ScriptableObject) { CallMessage(o, "OnDisable"); CallMessage(o, "OnDestroy"); }
				o.m_destroyed = true;
			}
		}

		static void DestroyTree(Transform t)
		{
			var go = t.m_go;
			foreach (var c in go.m_comps.ToArray()) if (!(c is Transform)) Kill(c);
			foreach (var ch in t.m_children.ToArray()) DestroyTree(ch);
			go.m_tr.m_destroyed = true;
			go.m_destroyed = true;
		}

		static void Kill(Component c)
		{
			if (c.m_destroyed) return;
			if (c.m_live) { c.m_live = false; CallMessage(c, "OnDisable"); }
			if (c.m_awoken) CallMessage(c, "OnDestroy");
			c.m_destroyed = true;
			foreach (var co in s_coroutines) if (co.m_owner == c) co.m_stopped = true;
		}

		static readonly MethodInfo s_memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			if (!(original is GameObject) && !(original is Component))
			{
				var o = (Object)s_memberwise.Invoke(original, null);
				o.m_id = Object.NextId();
				o.m_name = original.name + "(Clone)";
				map[original] = o;
				CopyFields(original, o, map);
				if (o is ScriptableObject) { CallMessage(o, "Awake"); CallMessage(o, "OnEnable"); }
				return o;
			}
			var src = original as GameObject ?? ((Component)original).m_go;
			s_defer++;
			try
			{
				var clone = CloneTree(src.m_tr, map);
				clone.m_name = src.m_name + "(Clone)";
				foreach (var kv in map) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map);
				var t = clone.m_tr;
				if (pos.HasValue) { t.m_pos = pos.Value; t.m_rot = rot.Value; }
				else if (worldStays || parent == null) { t.m_pos = src.m_tr.position; t.m_rot = src.m_tr.rotation; t.m_scale = src.m_tr.lossyScale; }
				if (parent != null) t.SetParent(parent, worldStays || pos.HasValue);
				if (pos.HasValue) t.m_scale = src.m_tr.m_scale;
			}
			finally { EndDefer(); }
			return map[original];
		}

		static GameObject CloneTree(Transform st, Dictionary<Object, Object> map)
		{
			var s = st.m_go;
			var go = new GameObject(s.m_name, st.GetType(), true) { m_activeSelf = s.m_activeSelf, layer = s.layer, tag = s.tag, hideFlags = s.hideFlags };
			map[s] = go;
			map[st] = go.m_tr;
			st.CopyLocal(go.m_tr);
			foreach (var sc in s.m_comps)
			{
				if (sc is Transform || sc.m_destroyed) continue;
				var nc = (Component)Activator.CreateInstance(sc.GetType(), true);
				nc.m_go = go;
				if (sc is Behaviour sb) ((Behaviour)nc).m_enabled = sb.m_enabled;
				go.m_comps.Add(nc);
				map[sc] = nc;
				Refresh(nc);
			}
			foreach (var ch in st.m_children)
			{
				if (ch.m_destroyed) continue;
				var cg = CloneTree(ch, map);
				cg.m_tr.m_parent = go.m_tr;
				go.m_tr.m_children.Add(cg.m_tr);
			}
			return go;
		}

		static readonly Dictionary<Type, bool> s_hasRefs = new Dictionary<Type, bool>();
		static bool HasRefs(Type t)
		{
			if (s_hasRefs.TryGetValue(t, out var r)) return r;
			s_hasRefs[t] = false;
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || HasRefs(f.FieldType))) r = true;
			return s_hasRefs[t] = r;
		}

		static bool CopyAll(Type t) => t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace.StartsWith("TMPro"));

		static FieldInfo[] Fields(Type type)
		{
			if (s_fields.TryGetValue(type, out var r)) return r;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && !s_core.Contains(t); t = t.BaseType)
			{
				bool all = CopyAll(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !all) continue;
					if (!all && ((f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
					l.Add(f);
				}
			}
			return s_fields[type] = l.ToArray();
		}

		internal static void InitSerializedFields(object obj, int depth = 0)
		{
			foreach (var f in Fields(obj.GetType()))
			{
				var t = f.FieldType;
				if (CopyAll(f.DeclaringType) || f.GetValue(obj) != null || depth > 7) continue;
				if (t == typeof(string)) f.SetValue(obj, "");
				else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
				else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0 && t.GetConstructor(Type.EmptyTypes) != null)
				{
					var v = Activator.CreateInstance(t);
					InitSerializedFields(v, depth + 1);
					f.SetValue(obj, v);
				}
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
			return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System") && ((t.Attributes & TypeAttributes.Serializable) != 0 || typeof(Events.UnityEventBase).IsAssignableFrom(t));
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		internal static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var n) ? n : o;
				case string _: return v;
				case Delegate d:
					Delegate r = null;
					foreach (var x in d.GetInvocationList())
						r = Delegate.Combine(r, x.Target is Object t && map.TryGetValue(t, out var nt) ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x);
					return r;
			}
			var type = v.GetType();
			if (type.IsPrimitive || type.IsEnum || depth > 10) return v;
			if (v is Array a)
			{
				var c = (Array)a.Clone();
				var et = type.GetElementType();
				if (a.Rank == 1 && !et.IsPrimitive && !et.IsEnum && et != typeof(string))
					for (int i = 0; i < c.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (v is IDictionary dict && !type.IsValueType)
			{
				var d = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry e in dict) d[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
				return d;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(type);
				foreach (var e in (IList)v) l.Add(CopyValue(e, map, depth + 1));
				return l;
			}
			if (type.IsValueType ? !HasRefs(type) : (type.Attributes & TypeAttributes.Serializable) == 0 && !(v is Events.UnityEventBase)) return v;
			var copy = s_memberwise.Invoke(v, null);
			foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
			return copy;
		}
	}
}
