/*
 * Sets up the Quantum runtime once in Awake. It chooses the native implementation, loads the
 * fixed-point lookup tables and points file loading at the editor database path. It routes debug
 * drawing and logging to Unity, and gives the profiler no-op callbacks unless the session runs in
 * a background thread. It then unpacks the game settings and loads the asset database, during
 * which AddAssets appends each character skin's colliders. Finally it caches the Rewired players
 * that have a joystick or a keyboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MSLib.Linq;
using Newtonsoft.Json;
using Photon.Deterministic;
using Quantum;
using Quantum.Core;
using Quantum.Utils;
using Rewired;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Native = Quantum.Native;

public class QuantumStart : MonoBehaviour
{
    public GameSettingsScriptableObject Assets;
    public MapData MapData;
    public static Rewired.Player[] Players;

    void Awake()
    {
        Native.Impl = Native.NativeImpl.Unsafe;

        FPMathUtils.LoadLookupTables(false);

        FileLoader.Init(new UnityFileLoader(QuantumEditorSettings.Instance.DatabasePath));

        if (!DeterministicSessionConfigAsset.Instance.Config.RunInBackgroundThread)
        {
            Quantum.Profiler.Init(new System.Action<string>((string obj) => { }), () => { });
        }

        Draw.Init(DebugDraw.Ray, DebugDraw.Ray3D, DebugDraw.Line, DebugDraw.Line3D, DebugDraw.Circle, DebugDraw.Sphere,
            DebugDraw.Rectangle);

        Log.Init(Debug.Log, Debug.LogWarning, Debug.LogError, Debug.LogException);
        DeterministicLog.Init(Debug.Log, Debug.LogWarning, Debug.LogError, Debug.LogException);

        Assets.UnpackAndInit();
        // The handler is attached only for the duration of UnityDB.Init, so colliders are appended
        // during that single load.
        UnityDB.OnAssetObjectsLoad += AddAssets;
        UnityDB.Init(false);
        UnityDB.OnAssetObjectsLoad -= AddAssets;
        Players = InputHandler.RewiredPlayers.Where(p => p.controllers.joystickCount > 0 ||p.controllers.hasKeyboard).ToArray();
    }

    /// <summary>
    /// Appends each skin's colliders, then its flipped colliders. Each collider's Id is set to the
    /// list count before it is added, so the Id equals its index: with 10 assets already loaded,
    /// the next collider gets Id 10.
    /// </summary>
    private void AddAssets(List<AssetObject> assets)
    {
        var skinSettings = Quantum.GameSettings.Instance.CharacterSkinSettings;
        for (int i = 0; i < skinSettings.Length; i++)
        {
            for (int o = 0; o < skinSettings[i].Colliders.Length; o++)
            {
                var collider = skinSettings[i].Colliders[o];
                collider.Id = assets.Count;
                assets.Add(collider);
            }
            for (int o = 0; o < skinSettings[i].FlippedColliders.Length; o++)
            {
                var collider = skinSettings[i].FlippedColliders[o];
                collider.Id = assets.Count;
                assets.Add(collider);
            }
        }
    }
}
