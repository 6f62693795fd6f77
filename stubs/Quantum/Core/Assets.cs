// Stand-in for Photon Quantum 1.x asset database: AssetObject, asset links, DB, and the Unity glue AssetBase/UnityDB (assets from Resources "DB/").
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Deterministic;
using UnityEngine;

namespace Quantum
{
	[Serializable]
	public class AssetObject
	{
		public string Guid;
		public int Id;
	}

	public class AssetBase : ScriptableObject
	{
		public virtual AssetObject AssetObject { get; set; }
	}

	[Serializable]
	public class Map : AssetObject
	{
		public AssetObjectLink UserAsset;
	}

	public class MapAsset : AssetBase
	{
		public Map Settings;
		public override AssetObject AssetObject { get => Settings; set => Settings = (Map)value; }
	}

	[Serializable]
	public class SimulationConfig : AssetObject
	{
		[Serializable]
		public class PhysicsConfig
		{
			public FPVector2 Gravity;
			public string[] Layers = new string[0];
			public int[] LayerMatrix = new int[0];
		}

		public PhysicsConfig Physics = new PhysicsConfig();
	}

	[Serializable]
	public class PolygonCollider : AssetObject
	{
		public FPVector2[] Vertices;
		public FPVector2[] Normals;
	}

	[Serializable]
	public struct AssetObjectLink
	{
		public string Guid;
		[Newtonsoft.Json.JsonIgnore] public AssetObject Instance => DB.FindAsset<AssetObject>(Guid);
	}

	[Serializable]
	public struct MapLink
	{
		public string Guid;
		[Newtonsoft.Json.JsonIgnore] public Map Instance => DB.FindAsset<Map>(Guid);
	}

	[Serializable]
	public struct SimulationConfigLink
	{
		public string Guid;
	}

	public static class DB
	{
		static readonly List<AssetObject> _assets = new List<AssetObject>();
		static readonly Dictionary<string, AssetObject> _byGuid = new Dictionary<string, AssetObject>();

		public static IReadOnlyList<AssetObject> Assets => _assets;

		public static void Init(IEnumerable<AssetObject> assets)
		{
			Dispose();
			foreach (AssetObject asset in assets)
			{
				if (asset != null)
				{
					asset.Id = _assets.Count;
					if (asset.Guid != null) _byGuid[asset.Guid] = asset;
				}
				_assets.Add(asset);
			}
		}

		public static void Dispose()
		{
			_assets.Clear();
			_byGuid.Clear();
		}

		public static T FindAsset<T>(string guid) where T : AssetObject => guid != null && _byGuid.TryGetValue(guid, out AssetObject a) ? a as T : null;
		public static T[] FindAllAssets<T>() where T : AssetObject => _assets.OfType<T>().ToArray();
	}

	public static class UnityDB
	{
		static readonly Dictionary<int, AssetBase> _byId = new Dictionary<int, AssetBase>();
		static bool _initialized;

		public static event Action<List<AssetObject>> OnAssetObjectsLoad;

		public static void Init(bool force = false)
		{
			if (_initialized && !force) return;
			_byId.Clear();
			var assets = new List<AssetObject> { null };
			foreach (AssetBase resource in Resources.LoadAll<AssetBase>(QuantumEditorSettings.Instance.DatabasePathInResources))
			{
				if (resource.AssetObject == null) continue;
				_byId[assets.Count] = resource;
				assets.Add(resource.AssetObject);
			}
			OnAssetObjectsLoad?.Invoke(assets);
			if (!assets.OfType<SimulationConfig>().Any())
			{
				var config = new SimulationConfig { Guid = "SimulationConfig" };
				config.Physics.Layers = Enumerable.Range(0, 32).Select(LayerMask.LayerToName).ToArray();
				config.Physics.LayerMatrix = Enumerable.Repeat(-1, 32).ToArray();
				assets.Add(config);
			}
			DB.Init(assets);
			_initialized = true;
		}

		public static AssetBase FindAsset(int id) => _byId.TryGetValue(id, out AssetBase a) ? a : null;
		public static T FindAsset<T>(int id) where T : AssetBase => FindAsset(id) as T;
	}
}
