/*
 * AssignValue applies the stored Active flag to Target through SetActive.
 */
using System;
using UnityEngine;

[Serializable]
public class InspectorValue
{
    public GameObject Target;
    public bool Active;

    public void AssignValue()
    {
        Target.SetActive(Active);
    }
}
