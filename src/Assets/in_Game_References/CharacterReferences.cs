/*
 * References a character prefab wires in the inspector: Spine animation, mesh and hitbox parts,
 * colliders and aiming transforms.
 */
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;
using UnityEngine.Serialization;

public class CharacterReferences : MonoBehaviour
{
  [Header ("Animation")]
  public SkeletonAnimation SkeletonAnimation;
  public SkeletonGhost[]   Ghosts;
  public MeshFilter[]      Parts;
  public MeshRenderer[]    RenderParts;

  [Header ("OwnCollider")]
  public MeshFilter[]             HitboxParts;
  public SkeletonPartsRenderer[]  HitboxPartsRenderer;
  /// <summary>
  /// Unity does not serialize jagged arrays, so this field is not stored with the component and
  /// stays null until code assigns it.
  /// </summary>
  public int[][]                  HitboxMeshIndices;

  [Header ("Collider")]
  public PolygonCollider2D[] HitBoxes;

  [Header ("Aiming")]
  public Transform ArmRoot;
  [FormerlySerializedAs ("TargetBone")]
  public Transform IKArm;
  [FormerlySerializedAs ("TargetHand")]
  public Transform IKHand;


}
