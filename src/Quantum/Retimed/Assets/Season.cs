/*
 * Flag values are powers of two so seasons can combine; Named_Undefined means none is set.
 */
using System;

namespace Quantum.Retimed.Assets {
    [Flags]
    public enum Season {
        Named_Undefined = 0,
        Named_Default = 1,
        Named_Christmas = 2,
        Named_Halloween = 4
    }
}
