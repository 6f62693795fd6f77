/*
 * Maps modifier enum values to numbers and to term strings for display.
 */
using Photon.Deterministic;

namespace Quantum {
    public static class ModifierEnumExtensions {
        /// <summary>
        /// Display parts are a raw number, a term, or a term used as an extension. Parts that are
        /// not set stay null.
        /// </summary>
        public struct ModifierValueString {
            public string RawValue;
            public string TermValue;
            public string TermExtension;
        }

        /// <summary>
        /// Eleven maps to 0; every other value maps to its integer cast.
        /// </summary>
        public static int Value(this Modifier_DefaultOneToTenUnlimited value) =>
            value == Modifier_DefaultOneToTenUnlimited.Eleven ? 0 : (int)value;

        public static FP Value(this Modifier_Size value) {
            switch (value) {
                case Modifier_Size.Tiny: return FP._0_50;
                case Modifier_Size.Small: return FP._0_75;
                case Modifier_Size.Large: return FP._1_50;
                case Modifier_Size.Huge: return FP._2;
                // Tiny through Huge give 0.5, 0.75, 1.5 and 2; any other value scales by 1.
                default: return FP._1;
            }
        }

        public static ModifierValueString ToValueString(this Modifier_DefaultOneToTenUnlimited value) {
            switch (value) {
                case Modifier_DefaultOneToTenUnlimited.Zero: return new ModifierValueString {TermValue = "Modifier/Default"};
                case Modifier_DefaultOneToTenUnlimited.Eleven: return new ModifierValueString {TermValue = "Modifier/Unlimited"};
                // Other values show the number itself with a minutes extension; for example, a
                // cast value of 3 gives RawValue "3".
                default: return new ModifierValueString {RawValue = ((int)value).ToString(), TermExtension = "Modifier/Minutes"};
            }
        }

        /// <summary>
        /// The enum name is appended, so Large gives "Modifier/SizeLarge".
        /// </summary>
        public static ModifierValueString ToValueString(this Modifier_Size value) =>
            new ModifierValueString {TermValue = "Modifier/Size" + value};

        public static ModifierValueString ToValueString(this Modifier_InnerWallType value) =>
            new ModifierValueString {TermValue = "Modifier/InnerWall" + value};
    }
}
