/*
 * Keeps this transform at the X and Y position set in the inspector. The position is reapplied on
 * Awake, on every inspector edit, and whenever the parent transform reports a change.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class SetDescriptionPosition : MonoBehaviour
{
    public float XPosition;
    public float YPosition;

    private Transform _parent;
    
    private void Awake()
    {
        _parent = transform.parent;
        
        UpdatePosition();
    }

    private void Update()
    {
        if (_parent.hasChanged)
        {
            UpdatePosition();
            // Clearing the flag after applying means each parent change triggers one update.
            _parent.hasChanged = false;
        }
    }

    private void OnValidate()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        TransformUtil.SetXPosition(transform, XPosition);
        TransformUtil.SetYPosition(transform, YPosition);
    }
}
