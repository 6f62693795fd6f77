/*
 * Local background data; Range limits the inspector slider for Speed to 0–1.
 */
using UnityEngine;

[System.Serializable]
[LocalComponent]
public class LevelBackground
{
    public Transform Target;
    [Range(0,1)]
    public float Speed;

    [HideInInspector]
    public Vector3 StartPosition;
    [HideInInspector]
    public Vector3 StartScale;
}
