using UnityEngine;

/// <summary>
/// Start is empty, so this component does nothing at runtime.
/// </summary>
public class RagdollTest : MonoBehaviour
{

  // Start is called before the first frame update
  void Start()
  {
  }

}
