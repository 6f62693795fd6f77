/*
 * Asset wrapper storing one IcicleSettings value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class IcicleSettingsAsset : ScriptableObject
{
    public IcicleSettings Value;
}
