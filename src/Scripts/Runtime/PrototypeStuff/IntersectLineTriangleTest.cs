/*
 * Reads the polygon collider's vertices and its convex vertices on every frame. It then tests
 * whether a circle at CircleCenter with Radius lies inside the triangle formed by the first three
 * vertices. The gizmo pass draws both outlines, the Point1 to Point2 line and the circle.
 * NearDistance, FarDistance and FirstPointInsideTriangle are only read here, so they show whatever
 * the inspector holds.
 */
using UnityEngine;

public class IntersectLineTriangleTest : MonoBehaviour
{
  public PolygonCollider2D Collider;
  public Transform Point1;
  public Transform Point2;
  public float NearDistance;
  public float FarDistance;
  public Vector2 Normal;
  public bool Collided;
  public bool FirstPointInsideTriangle;
  public float Radius;
  public Transform CircleCenter;

  public Vector2[] ColliderPoints;
  public Vector2[] ConvexPoints;

  public void Update()
  {
    ColliderPoints = Physics2DUtil.GetVerticiesFromPolygonCollider(Collider);
    ConvexPoints = Physics2DUtil.GetConvexVerticiesFromPolygonCollider(Collider);

    // Needs at least three collider vertices, and only those first three form the triangle.
    Collided = Physics2DUtil.CircleInsideTriangle(ColliderPoints[0], ColliderPoints[1], ColliderPoints[2],
      CircleCenter.position, Radius);

  }

  public void OnDrawGizmos()
  {
    Gizmos.color = Color.green;
    DrawPoints(ColliderPoints);

    Gizmos.color = Color.blue;
    DrawPoints(ConvexPoints);
    

    Gizmos.color = Color.white;
    if (Collided)
    {
      Gizmos.color = Color.red;
    }

    var p1 = Point1.position;
    var p2 = Point2.position;

    Gizmos.DrawLine(p1, p2);

    // NearDistance and FarDistance are fractions along the segment: 0 is Point1, 1 is Point2 and
    // 0.5 is the midpoint.
    if (Collided)
    {
      Gizmos.DrawSphere(p1 + (p2 - p1) * NearDistance, .02f);
      Gizmos.color = Color.green;
      Gizmos.DrawSphere(p1 + (p2 - p1) * FarDistance, .02f);
    }

    if (FirstPointInsideTriangle)
    {
      Gizmos.color = Color.red;
      Gizmos.DrawSphere(Point1.transform.position, .02f);
    }

    Gizmos.DrawWireSphere(CircleCenter.position, Radius);

    Gizmos.color = Color.white;
  }

  /// <summary>
  /// Draws a closed outline by starting from the last point, so a triangle a, b, c draws c to a, a
  /// to b, then b to c. An empty array draws nothing.
  /// </summary>
  public static void DrawPoints(Vector2[] points)
  {
    if (points.Length > 0)
    {
      var prevPoint = points[points.Length - 1];
      for (int i = 0; i < points.Length; i++)
      {
        var point = points[i];
        Gizmos.DrawLine(prevPoint, point);
        prevPoint = point;
      }
    }
  }
}
