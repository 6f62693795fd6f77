/*
 * Byte-sized team modes; None is the default and allows subskin selection.
 */
namespace Quantum.Retimed.Assets {
    public enum TeamMode : byte {
        None,
        Duel,
        Team
    }
}
