/*
 * Pressing S splits this object's mesh into one child object per submesh. Each child gets its own
 * renderer, a 2D polygon collider and a rigidbody, and is pushed away from ForceOrigin.
 */
using UnityEngine;
using Quantum;

public class SplitCharacter : MonoBehaviour
{
  public Material material;
  public float force;
  public Transform ForceOrigin;
  public int ColliderSimplification;
  public int MinCollisionPoints;

  void Update()
  {
    if(UnityEngine.Input.GetKeyDown(KeyCode.S))
    {
      var mesh = GetComponent<MeshFilter>().mesh;
      var materials = GetComponent<MeshRenderer>().sharedMaterials;

      Split(transform, mesh, materials);
    }
  }

  void Split(Transform parent, Mesh mesh, Material[] materials)
  {
    for (int i = 0; i < mesh.subMeshCount; i++)
    {
      var submesh = mesh.GetSubmesh(i);
      var go = new GameObject("SubMesh " + i);
      go.transform.SetParent(parent, false);
      var filter = go.AddComponent<MeshFilter>();
      filter.mesh = submesh;
      // The offset returned here is passed on to the collider builder below.
      var offset = filter.RepositionToOrigin();
      var renderer = go.AddComponent<MeshRenderer>();
      // Material i goes with submesh i, so there must be at least as many materials as submeshes.
      renderer.sharedMaterial = materials[i];
      go.AddPolygonCollider2D(submesh, offset, ColliderSimplification, MinCollisionPoints);

      // The force points from ForceOrigin toward the piece but is applied at ForceOrigin's
      // position, so pieces can also spin.
      go.AddComponent<Rigidbody2D>().AddForceAtPosition(((go.transform.position - ForceOrigin.position).normalized * force), ForceOrigin.position);
    }
  }
}
