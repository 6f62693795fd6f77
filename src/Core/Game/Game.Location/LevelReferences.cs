/*
 * Holds the serialized references one level scene provides: player and enemy spawn points, music,
 * default camera, play area and arrays of level objects, grass roots, animations and clouds. On
 * Awake it loads build index 1 when the game has not been initiated.
 */
using System;
using Quantum;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

// Base script to assign the references you need in the level (preferably in the prefab)
[Serializable]
public class SpawnPoint {
    public Transform Transform;
    /// <summary>
    /// -1 is the default ID for a spawn point with no ID assigned.
    /// </summary>
    public int       ID = -1;
}

[Serializable]
public class EnemySpawnPoint
{
    public Transform             Transform;
    /// <summary>
    /// Keeps data that was saved under the old field name.
    /// </summary>
    [FormerlySerializedAs("spawnLocation")]
    public EnemySpawnLocation SpawnLocation;
}

public class LevelReferences : MonoBehaviour {

    public MusicTrack Music;


    public CameraPosition DefaultPosition;

    [FormerlySerializedAs("PlayBounds")]
    public Bounds2D PlayArea;

    /// <summary>
    /// These arrays stay serialized but are hidden from the inspector.
    /// </summary>
    [HideInInspector]
    public IcicleReferences[]                Icicles;
    [HideInInspector]
    public AmmunitionReference[]             AmmunitionReferences;
    [HideInInspector]
    public BallReference[]                   BallReferences;
    [HideInInspector]
    public TuretReference[]                  TuretReferences;
    [HideInInspector]
    public DepricatedRetimed.PrototypeBehaviour[] Prototypes;
    [HideInInspector]
    public EffectRegion[]                    EffectRegions;
    [HideInInspector]
    public JumperRegion[]                    JumperRegions;
    [HideInInspector]
    public MovingPlatformReference[]         MovingPlatforms;
    [HideInInspector]
    public Teleporter[]                      Teleporters;
    [HideInInspector]
    public Animation[]                       UnityAnimations;
    [HideInInspector]
    public WalkerTriggerReference[]          WalkerTriggers;



    public Collider2D[]          WallColliders;
    public SpawnPoint[]           Spawnpoints;
    public LevelBackground[]     Backgrounds;

    public Transform[] DynamicGrasRoots;

    [Serializable]
    public class SimpleGrassRoot {
        public Transform Root;
        public float     Frequency;
        public float     Intensity;
    }

    /// <summary>
    /// Each grass root carries its own Frequency and Intensity.
    /// </summary>
    public SimpleGrassRoot[] SimpleGrasRoots;

    [Serializable]
    public class SimpleAnimation {
        public Spine.Unity.SkeletonAnimation Animation;
        public Transform Position;
    }
    public SimpleAnimation[] Animations;

    public Renderer[] SlomotionMaterials;

    public EnemySpawnPoint[] EnemySpawnPoint;

    public Cloud[] Clouds;

    // Catch if you are playing in editor
    public void Awake () {
        if (!Game.Initiated)
        {
            // The build index check keeps this from reloading scene 1 when that scene is already
            // active.
            if (SceneManager.GetActiveScene().buildIndex != 1) SceneManager.LoadScene(1);
        }
    }
}
