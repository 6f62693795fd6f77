/*
 * Asset wrapper storing one AnimationSettings value for editing in the project.
 */
using Quantum.Retimed.Assets;
using UnityEngine;

public class AnimationSettingsAsset : ScriptableObject
{
    public AnimationSettings Value;
}
