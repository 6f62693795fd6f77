/*
 * Single-instance cursor state; MousePosition starts MouseAimDistance along +x.
 */
using UnityEngine;
using Quantum;

[System.Serializable]
[LocalComponent(LocalComponent.TargetType.Single)]
public class MouseCursor
{
    public Vector2 MousePosition = Vector2.right * Game.Assets.PlayerInputSetting.MouseAimDistance;
    public Vector2 MouseMovementSinceLastInput;
    public EntityRef Player;

}
