/*
 * Combinable bit flags: Selected|ToggleOn gives 5; Default sets none.
 */
using System;

[Flags]
public enum UIElementSubstate
{
    Default = 0,
    Selected = 1 << 0,
    Unselected = 1 << 1,
    ToggleOn = 1 << 2,
    ToggleOff = 1 << 3,
    ColorSchemePink = 1 << 4,
    ColorSchemeGreen = 1 << 5,
}
