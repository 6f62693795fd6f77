using UnityEngine;

/// <summary>
/// Start casts transform to RectTransform, so this only works on UI objects. The position is picked
/// once, between MinPos and MaxPos.
/// </summary>
public class RandomizeTextPosition : MonoBehaviour
{
    public Vector2 MinPos;
    public Vector2 MaxPos;

    // Start is called before the first frame update
    void Start()
    {
        ((RectTransform)transform).anchoredPosition = new Vector3(Random.Range(MinPos.x, MaxPos.x), Random.Range(MinPos.y, MaxPos.y));
    }
}
