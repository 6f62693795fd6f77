/*
 * Holds references that are set in the Inspector for enemy and spawner visuals. EnemyReferences
 * supplies the shared sprite, renderer, particles and life indicators, and each subclass adds
 * Spine animation, sounds, particles or tuning values for one kind of enemy. No behavior is
 * defined here.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.Serialization;

/// <summary>
/// One life indicator, made of a background sprite and a foreground sprite.
/// </summary>
public class EnemyLifeUI : MonoBehaviour {
    public SpriteRenderer Background;
    public SpriteRenderer Forground;
}

/// <summary>
/// Base for the enemy-specific classes below, so all of them share these renderer and
/// life-indicator fields.
/// </summary>
public class EnemyReferences : MonoBehaviour {
    public SpriteRenderer Sprite;
    public MeshRenderer Renderer;
    public ParticleSystem[] Particles;
    public EnemyLifeUI[] Lifes;
}

public class FlyerReferences : EnemyReferences {
    public SkeletonAnimation Animation;
    public GameObject BoostParticle;
    public AudioSource PropellerSound;
    public Transform Root;
    public Transform RightLeg;
    public Transform LeftLeg;
    public float RootAngleMultiplier;
    public float InnerLegMultiplier;
    public float OuterLegMutiplier;
    /// <summary>
    /// FormerlySerializedAs lets data saved under the old name LegLerp load into RotationSmooth.
    /// </summary>
    [FormerlySerializedAs("LegLerp")] public float RotationSmooth;
}

public class JumperReferences : EnemyReferences {
    public SkeletonAnimation Animation;
    public float JumpAnimationDuration;
    public float JumpStartTimeStamp;
    public float LandTimeStamp;
    
}

public class SniperReferences : EnemyReferences {
    public LineRenderer AimLine;
    public SkeletonAnimation Animation;
    public Transform CanonRoot;
    public float ShootTimeStamp;
    public float ShootAnimationDuration;
}

public class WalkerReferences : EnemyReferences {
    public SkeletonAnimation Animation;
    /// <summary>
    /// Loads values that were saved under the old misspelled name StunnParticle.
    /// </summary>
    [FormerlySerializedAs("StunnParticle")] 
    public GameObject StunParticle;
    public AudioSource RunSound;
    public Vector3 StunParticleRotation;
    public GameObject ChargeParticle;
    public GameObject RunParticle;
}

public class EnemySpawnerReferences : MonoBehaviour {
    public GameObject Target;
    public GameObject Explosion;
    public Transform DeathRadius;
    public Transform Capsule;
}
