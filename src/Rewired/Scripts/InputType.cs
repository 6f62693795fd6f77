/// <summary>
/// Kind of input device; None is the enum's default value.
/// </summary>
public enum InputType
{
    None,
    Mouse,
    Keyboard,
    Controller,
}
