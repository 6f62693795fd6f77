// Stand-in for UnityEngine.SceneManagement: scenes registered by name with a builder, loaded singly or additively on the next frame; an async load is done at the end of the frame after its scene was activated.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		static int s_handle;
		public readonly int handle = ++s_handle;
		public string name;
		public int buildIndex = -1;
		public bool isLoaded;
	}

	public struct Scene : IEquatable<Scene>
	{
		internal SceneData m_d;
		internal Scene(SceneData d) => m_d = d;
		public int handle => m_d?.handle ?? 0;
		public string name => m_d?.name;
		public int buildIndex => m_d?.buildIndex ?? -1;
		public bool isLoaded => m_d != null && m_d.isLoaded;
		public bool IsValid() => m_d != null;
		public GameObject[] GetRootGameObjects() { var l = new List<GameObject>(); GetRootGameObjects(l); return l.ToArray(); }
		public void GetRootGameObjects(List<GameObject> roots)
		{
			roots.Clear();
			if (m_d == null) return;
			foreach (var go in Engine.s_all) if (!go.m_destroyed && go.m_tr.m_parent == null && go.m_scene == m_d) roots.Add(go);
		}
		public bool Equals(Scene o) => handle == o.handle;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		class Pending { public SceneData Data; public LoadSceneMode Mode; public AsyncOperation Op; public bool Unload; public Action Builder; }
		static readonly List<KeyValuePair<string, Action>> s_registry = new List<KeyValuePair<string, Action>>();
		static readonly List<SceneData> s_loaded = new List<SceneData>();
		static readonly List<Pending> s_pending = new List<Pending>();
		static readonly List<KeyValuePair<AsyncOperation, int>> s_activated = new List<KeyValuePair<AsyncOperation, int>>();
		static SceneData s_active, s_building;
		internal static readonly SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };


		/// <summary>
		/// Scenes exist here only after they are registered by name with a builder delegate, which
		/// is run to populate the scene; Unity takes its scenes from the build settings.
		/// </summary>
		public static void RegisterScene(string name, Action builder)
		{
			int i = s_registry.FindIndex(kv => kv.Key == name);
			if (i >= 0) s_registry[i] = new KeyValuePair<string, Action>(name, builder);
			else s_registry.Add(new KeyValuePair<string, Action>(name, builder));
		}

		internal static SceneData Current
		{
			get
			{
				if (s_building != null) return s_building;
				if (s_active == null)
				{
					s_active = new SceneData { name = "Untitled", isLoaded = true };
					s_loaded.Add(s_active);
				}
				return s_active;
			}
		}

		public static int sceneCount => s_loaded.Count;
		public static Scene GetActiveScene() => new Scene(Current);
		public static Scene GetSceneAt(int index) => new Scene(s_loaded[index]);
		public static Scene GetSceneByName(string name) => new Scene(s_loaded.Find(s => s.name == name));
		public static Scene CreateScene(string name)
		{
			var d = new SceneData { name = name, isLoaded = true };
			s_loaded.Add(d);
			return new Scene(d);
		}
		public static void MergeScenes(Scene source, Scene destination)
		{
			foreach (var go in source.GetRootGameObjects()) go.m_scene = destination.m_d;
			Unload(source.m_d);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(s_registry.FindIndex(kv => kv.Key == sceneName), sceneName, mode, null);
		/// <summary>
		/// The index is the position in registration order, and the "#" label is only used in the
		/// error message; in Unity it is the scene's build-settings index.
		/// </summary>
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, "#" + sceneBuildIndex, mode, null);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(s_registry.FindIndex(kv => kv.Key == sceneName), sceneName, mode, new AsyncOperation());
		static AsyncOperation Queue(int index, string label, LoadSceneMode mode, AsyncOperation op)
		{
			if (index < 0 || index >= s_registry.Count)
			{
				Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var d = new SceneData { name = s_registry[index].Key, buildIndex = index };
			if (mode == LoadSceneMode.Additive) s_loaded.Add(d);
			s_pending.Add(new Pending { Data = d, Mode = mode, Op = op ?? new AsyncOperation(), Builder = s_registry[index].Value });
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.IsValid() || !s_loaded.Contains(scene.m_d)) throw new ArgumentException("Scene to unload is invalid");
			if (s_loaded.Count <= 1) { Debug.LogWarning("Unloading the last loaded scene is not supported"); return null; }
			var op = new AsyncOperation();
			s_pending.Add(new Pending { Data = scene.m_d, Op = op, Unload = true });
			return op;
		}

		internal static void ProcessPending()
		{
			while (s_pending.Count > 0)
			{
				var p = s_pending[0];
				s_pending.RemoveAt(0);
				if (p.Unload) { Unload(p.Data); p.Op.Complete(); continue; }
				if (p.Mode == LoadSceneMode.Single)
				{
					foreach (var s in s_loaded.ToArray()) if (s != p.Data) Unload(s);
					s_loaded.Add(p.Data);
					s_active = p.Data;
				}
				s_building = p.Data;
				Engine.BeginDefer();
				try { p.Builder?.Invoke(); }
				catch (Exception e) { Debug.LogException(e); }
				finally { s_building = null; p.Data.isLoaded = true; Engine.EndDefer(); }
				if (s_active == null) s_active = p.Data;
				s_activated.Add(new KeyValuePair<AsyncOperation, int>(p.Op, Time.frameCount));
			}
		}

		internal static void CompleteActivated()
		{
			foreach (var op in s_activated.ToArray())
				if (op.Value < Time.frameCount) { op.Key.Complete(); s_activated.Remove(op); }
		}

		static void Unload(SceneData d)
		{
			if (!s_loaded.Remove(d)) return;
			foreach (var go in new Scene(d).GetRootGameObjects()) Engine.DestroyNow(go);
			foreach (var p in s_pending.ToArray()) if (p.Data == d && !p.Unload) s_pending.Remove(p);
			d.isLoaded = false;
			if (s_active == d) s_active = s_loaded.Count > 0 ? s_loaded[0] : null;
		}

		internal static void ResetAll()
		{
			s_loaded.Clear(); s_pending.Clear(); s_activated.Clear();
			s_active = s_building = null;
		}
	}
}
