/// <summary>
/// Input identifiers with fixed, gapped integer values; R_Horizontal and R_Vertical form a second
/// axis pair.
/// </summary>
public enum KeyCodes
{
    Horizontal = 0,
    Vertical = 1,
    Jump = 2,
    Fire = 3,
    Dash = 4,
    UiAccept = 7,
    Slide = 8,
    UiRight = 9,
    UiAbort = 10,
    R_Horizontal = 11,
    R_Vertical = 12,
    UiUp = 13,
    ActionTop1 = 19,
    ActionTop2 = 20,
}
