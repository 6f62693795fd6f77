/*
 * Asset wrapper storing one CharacterSkinSetting value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class CharacterSkinSettingAsset : ScriptableObject
{
    public CharacterSkinSetting Value;
}
