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
        Direction = MathUtil.MathUtil.DirectionFromAngle(Angle);
        Rotation = MathUtil.MathUtil.RotationFromAngle(Angle);
        break;
      case Input.Direciton:
        Angle = MathUtil.MathUtil.AngleFromDirection(Direction);
        Rotation = MathUtil.MathUtil.RotationFromDirection(Direction);
        break;
      case Input.Rotation:
        Angle = MathUtil.MathUtil.AngleFromRotation(Rotation);
        Direction = MathUtil.MathUtil.DirectionFromRotation(Rotation);
        break;
    }

    transform.rotation = Rotation;
    Debug.Log(Rotation);
  }
}
