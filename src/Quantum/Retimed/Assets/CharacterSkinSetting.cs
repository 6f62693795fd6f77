/*
 * Serializable per-skin data: normal and flipped polygon colliders, hitbox bone indices, the arm
 * root bone and animation settings. The arrays start empty, not null.
 */
using System;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class CharacterSkinSetting {
        public PolygonCollider[] Colliders = new PolygonCollider[0];
        public PolygonCollider[] FlippedColliders = new PolygonCollider[0];
        public int[] HitboxBones = new int[0];
        public int ArmRootBone;
        public CharacterAnimationSettings AnimationSettings = new CharacterAnimationSettings();
    }
}
