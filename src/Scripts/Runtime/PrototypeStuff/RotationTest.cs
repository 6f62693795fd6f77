/*
 * Keeps an angle, a 2D direction and a rotation in step. Whichever one is chosen as input is
 * converted into the other two on every frame. The rotation is then applied to the transform and
 * logged.
 */
using UnityEngine;

public class RotationTest : MonoBehaviour
{
  public enum Input { Angle, Direciton, Rotation}
  public Input input;

  public float Angle;
  public Vector2 Direction;
  public Quaternion Rotation;

  void Update()
  {
    switch (input)
    {
      case  Input.Angle:
        Direction = MathUtil.DirectionFromAngle(Angle);
        Rotation = MathUtil.RotationFromAngle(Angle);
        break;
      case Input.Direciton:
        Angle = MathUtil.AngleFromDirection(Direction);
        Rotation = MathUtil.RotationFromDirection(Direction);
        break;
      case Input.Rotation:
        Angle = MathUtil.AngleFromRotation(Rotation);
        Direction = MathUtil.DirectionFromRotation(Rotation);
        break;
    }

    transform.rotation = Rotation;
    Debug.Log(Rotation);
  }
}
