using Quantum.Retimed.Assets;
using UnityEngine;

public class LevelSettingsAsset : ScriptableObject
{
    public LevelSettings Value;
}
