/*
 * Runs in the gizmo pass and measures the closest points between two 2D colliders with
 * Physics2D.Distance. It draws those points as red and blue spheres and draws the normal from
 * pointB, magenta when the colliders overlap and yellow otherwise. It also copies distance,
 * validity and overlap into the disabled fields so they can be read in the inspector.
 */
using UnityEngine;

public class PhysicsDistanceTest : MonoBehaviour
{
  public Collider2D ColliderA;
  public Collider2D ColliderB;
  public float Radius;
  [Disable]
  public float Distance;
  [Disable]
  public bool IsValid;
  [Disable]
  public bool IsOverlapped;

  void OnDrawGizmos()
  {
    ColliderDistance2D dis = Physics2D.Distance(ColliderA, ColliderB);
    Gizmos.color = Color.red;
    Gizmos.DrawSphere(dis.pointA, Radius);
    Gizmos.color = Color.blue;
    Gizmos.DrawSphere(dis.pointB, Radius);
    if (dis.isOverlapped)
    {
      Gizmos.color = Color.magenta;
    }
    else
    {
      Gizmos.color = Color.yellow;
    }
    Gizmos.DrawRay(dis.pointB, dis.normal);

    Distance = dis.distance;
    IsValid = dis.isValid;
    IsOverlapped = dis.isOverlapped;
  }
}
