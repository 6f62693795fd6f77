/*
 * Asset wrapper storing one InputSettings value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class InputSettingsAsset : ScriptableObject
{
    public InputSettings Value;
}
