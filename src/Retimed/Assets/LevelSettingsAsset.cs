/*
 * Asset wrapper storing one LevelSettings value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class LevelSettingsAsset : ScriptableObject
{
    public Quantum.Retimed.Assets.LevelSettings Value;
}
