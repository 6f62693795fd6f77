/*
 * Combinable match-type flags; All means Duel and FreeForAll together.
 */
using System;

[Flags]
public enum EMatchType {
    None = 0,
    Duel = 1 << 0,
    FreeForAll = 1 << 1,
    All = Duel | FreeForAll,
}
