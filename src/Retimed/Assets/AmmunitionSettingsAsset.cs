/*
 * Asset wrapper storing one AmmunitionSettings value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class AmmunitionSettingsAsset : ScriptableObject
{
    public AmmunitionSettings Value;
}
