using UnityEngine;

public class DebugOverlapping : MonoBehaviour
{
    public BoxCollider col;

    // Use this for initialization
    void Start ()
    {
        // Replaces any collider assigned in the Inspector with this object's own BoxCollider.
        col = GetComponent<BoxCollider>();
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
