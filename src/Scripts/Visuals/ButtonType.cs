/// <summary>
/// Nine button kinds with explicit values 0 to 8; None is last.
/// </summary>
public enum ButtonType
{
    Confirm = 0,
    Abort = 1,
    Top1 = 2,
    Top2 = 3,
    Center1 = 4,
    Center2 = 5,
    MouseLeft = 6,
    MouseRight = 7,
    None = 8,
}
