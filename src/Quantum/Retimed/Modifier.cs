/*
 * Gives Modifier its display strings and its bit-stream serialization.
 */
using Photon.Deterministic;

namespace Quantum {
    public partial struct Modifier {
        /// <summary>
        /// The order is fixed: inner wall, bullet size, round duration, bubble size. Each index of
        /// the result maps to these in this order.
        /// </summary>
        public ModifierEnumExtensions.ModifierValueString[] GetIndexedStringValues() => new[] {
            InnerWallType.ToValueString(),
            BulletSize.ToValueString(),
            RoundDuration.ToValueString(),
            SlowmotionBubbleSize.ToValueString()
        };

        public void Serialize(BitStream stream) {
            // The enums pass through byte locals for the ref calls and are cast back afterwards,
            // so reading updates the fields. The write order and the read order must match.
            byte innerWall = (byte)InnerWallType, bulletSize = (byte)BulletSize, roundDuration = (byte)RoundDuration, bubbleSize = (byte)SlowmotionBubbleSize;
            stream.Serialize(ref Enabled);
            stream.Serialize(ref innerWall);
            stream.Serialize(ref bulletSize);
            stream.Serialize(ref roundDuration);
            stream.Serialize(ref bubbleSize);
            InnerWallType = (Modifier_InnerWallType)innerWall;
            BulletSize = (Modifier_Size)bulletSize;
            RoundDuration = (Modifier_DefaultOneToTenUnlimited)roundDuration;
            SlowmotionBubbleSize = (Modifier_Size)bubbleSize;
        }
    }
}
