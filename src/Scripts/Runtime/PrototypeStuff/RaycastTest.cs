/*
 * Casts a ray of unlimited length along the object's forward axis on every frame and logs the
 * first collider it hits. The gizmo draws that ray only 100 units long.
 */
using UnityEngine;

public class RaycastTest : MonoBehaviour
{
  // Update is called once per frame
  void Update()
  {
    RaycastHit hit;
    var hasHit = Physics.Raycast(transform.position, transform.forward, out hit);
    if (hasHit)
    {
      Debug.LogFormat("{0} has hit {1}", name, hit.collider.name);
    }
  }

  void OnDrawGizmos()
  {
    Gizmos.color = Color.red;
    Gizmos.DrawRay(transform.position, transform.forward * 100);
  }
}
