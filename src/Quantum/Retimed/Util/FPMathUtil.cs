/*
 * Fixed-point interpolation and rotation helpers.
 */
using Photon.Deterministic;

namespace Quantum.Retimed.Util {
    public static class FPMathUtil {
        public static FP InverseLerp(FP from, FP to, FP value) {
            // Equal endpoints would divide by zero, so 0 is returned. Example: from 2 to 6, the
            // value 3 gives 0.25, and 8 clamps to 1.
            if (from == to) {
                return 0;
            }
            FP t = (value - from) / (to - from);
            return t < 0 ? 0 : (t > 1 ? 1 : t);
        }

        public static FPVector2 DirectionFromRadAngle(FP radians) => new FPVector2(FPMath.Cos(radians), FPMath.Sin(radians));

        /// <summary>
        /// Counterclockwise rotation by the 2x2 rotation matrix; (1,0) rotated by pi/2 gives (0,1).
        /// </summary>
        public static FPVector2 RadRotate(this FPVector2 vector, FP radians) {
            FP cos = FPMath.Cos(radians);
            FP sin = FPMath.Sin(radians);
            return new FPVector2(vector.X * cos - vector.Y * sin, vector.X * sin + vector.Y * cos);
        }
    }
}
