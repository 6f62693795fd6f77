/*
 * Asset wrapper storing one GeneralBulletSettings value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class BulletSettingsAsset : ScriptableObject
{
    public GeneralBulletSettings Value;
}
