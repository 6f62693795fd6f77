using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Bomb-specific view references added to the shared enemy references.
/// </summary>
public class BombReferences : EnemyReferences
{
    // Assign references to the entity in a MonoBehaviour
    public Transform      Root;
    public SpriteRenderer WhiteSprite;
    public GameObject     Explosion;
    public Transform      DeathRadius;
}
