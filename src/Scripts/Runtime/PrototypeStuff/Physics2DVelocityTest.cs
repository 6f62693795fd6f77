/*
 * Logs on each frame whether the rigidbody velocity still equals the value assigned on the
 * previous frame. It then assigns the raw horizontal input as the new velocity and checks again at
 * once. FixedUpdate logs a warning so the physics steps show up between these lines.
 */
using UnityEngine;

public class Physics2DVelocityTest : MonoBehaviour
{
  public Rigidbody2D Rigidbody;

  Vector2 setVelocity;

  void Update()
  {
    Debug.Log("AfterUpdate" + (setVelocity == Rigidbody.velocity).ToString());
    setVelocity = new Vector2(UnityEngine.Input.GetAxisRaw("Horizontal"), 0);
    Rigidbody.velocity = setVelocity;
    Debug.Log("BeforeUpdate" + (setVelocity == Rigidbody.velocity).ToString());
  }

  void FixedUpdate()
  {
    Debug.LogWarning("FixedUpdate");
  }
}
