/*
 * Asset wrapper storing one EnemySpawnSettings value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class EnemySpawnSettingsAsset : ScriptableObject
{
    public EnemySpawnSettings Value;
}
