/*
 * Asset wrapper storing one CameraSetting value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class CameraSettingAsset : ScriptableObject
{
    public CameraSetting Value;
}
