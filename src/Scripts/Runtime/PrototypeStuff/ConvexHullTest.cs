/*
 * Builds, on every frame, the convex hull of the Points transforms and then the smallest rectangle
 * enclosing that hull. The gizmo pass draws the points, the hull outline and the rectangle.
 */
using UnityEngine;
using System.Linq;
using Quantum.Retimed.Util;

public class ConvexHullTest : MonoBehaviour
{
  public Transform[] Points;
  public Vector2[] ConvexHull;
  public Rectangle Rectangle;

  // Update is called once per frame
  void Update()
  {
    // Each position is cast to Vector2, so Z is dropped.
    ConvexHull = Physics2DUtil.GetConvexHull(Points.Select(t => (Vector2)t.position));
    Rectangle = Physics2DUtil.GetSmallestEnclosingRectangle(ConvexHull);
  }

  void OnDrawGizmos()
  {
    for (int i = 0; i < Points.Length; i++)
    {
      Gizmos.DrawSphere(Points[i].position, .1f);
    }
    
    for (int i = 0; i < ConvexHull.Length - 1; i++)
    {
      Gizmos.DrawLine(ConvexHull[i], ConvexHull[i + 1]);
    }

    if (ConvexHull.Length > 0)
    {
      // Closes the outline by joining the last hull point back to the first, because the loop
      // above stops one point short.
      Gizmos.DrawLine(ConvexHull[ConvexHull.Length - 1], ConvexHull[0]);
    }

    Gizmos.color = Color.red;
    // p1 and p2 are the rotated half-diagonals, and adding or subtracting them from the center
    // gives the four corners. Drawing p4, p5, p3, p6 goes bottom-left, top-left, top-right,
    // bottom-right before the angle is applied.
    var p1 = MathUtil.RadRotate(new Vector2(-Rectangle.Extents.x, Rectangle.Extents.y), Rectangle.Angle);
    var p2 = MathUtil.RadRotate(Rectangle.Extents, Rectangle.Angle);
    var p3 = Rectangle.Center + p2;
    var p4 = Rectangle.Center - p2;
    var p5 = Rectangle.Center + p1;
    var p6 = Rectangle.Center - p1;

    Gizmos.DrawLine(p4, p5);
    Gizmos.DrawLine(p5, p3);
    Gizmos.DrawLine(p3, p6);
    Gizmos.DrawLine(p6, p4);
  }
}
