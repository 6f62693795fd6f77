/*
 * Per-skin animation data stored as frames sampled at FRAMES_PER_SECOND. Each frame holds bone
 * offsets and death collider boxes. The public GetBonePosition samples the bone in the previous
 * and the current animation state through the private overload, then blends the two by the mix
 * percentage. The private overload turns track time into a frame index, wrapping it for looping
 * animations and clamping it otherwise.
 */
using System;
using Photon.Deterministic;

namespace Quantum.Retimed.Assets {
    [Serializable]
    public class CharacterAnimationSettings {
        public const int FRAMES_PER_SECOND = 10;

        public AnimationData[] Animations = new AnimationData[0];
        public FP PistolRotationOffset;
        public FPVector2 RootOffset;

        public Transform2DOffset GetBonePosition(int bone, PlayerAnimation animation) {
            Transform2DOffset current = GetBonePosition(bone, animation.Current);
            // A mix at or above 1 skips the blend, and a mix below 0 is clamped to 0. Example:
            // previous (0,0), current (2,4) and mix 0.25 give (0.5,1). Rotation is blended the
            // same linear way.
            if (animation.MixPercentage >= FP._1) {
                return current;
            }
            Transform2DOffset previous = GetBonePosition(bone, animation.Previous);
            FP t = animation.MixPercentage < FP._0 ? FP._0 : animation.MixPercentage;
            return new Transform2DOffset {
                Position = previous.Position + (current.Position - previous.Position) * t,
                Rotation = previous.Rotation + (current.Rotation - previous.Rotation) * t
            };
        }

        private Transform2DOffset GetBonePosition(int bone, CharacterAnimationState state) {
            int type = (int)state.Type;
            // An unknown animation type, or one with no frames, yields a zero offset.
            if (type < 0 || type >= Animations.Length || Animations[type].Frames == null || Animations[type].Frames.Length == 0) {
                return default;
            }
            AnimationFrame[] frames = Animations[type].Frames;
            int frame = FPMath.FloorToInt(state.TrackTime * FRAMES_PER_SECOND);
            // With 8 frames and TrackTime 1.25, frame 12 wraps to 4 when looping or clamps to 7
            // otherwise. The double modulo maps -2 to 6.
            frame = Animations[type].Loop ? ((frame % frames.Length) + frames.Length) % frames.Length : Math.Max(0, Math.Min(frame, frames.Length - 1));
            Transform2DOffset[] bones = frames[frame].Bones;
            return bones != null && bone >= 0 && bone < bones.Length ? bones[bone] : default;
        }

        [Serializable]
        public struct AnimationData {
            public string Name;
            public FP Duration;
            public bool Loop;
            public FP Speed;
            public FP Offset;
            public AnimationFrame[] Frames;
        }

        [Serializable]
        public struct AnimationFrame {
            public Transform2DOffset[] Bones;
            public DeathColliders[] SubskinDeathColliders;
        }

        [Serializable]
        public struct DeathColliders {
            public RotatedBox2D[] Collider;
        }

        [Serializable]
        public struct RotatedBox2D {
            public FPVector2 Extends;
            public FPVector2 Position;
            public FP Rotation;
        }
    }
}
