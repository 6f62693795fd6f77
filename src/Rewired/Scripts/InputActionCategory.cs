/// <summary>
/// Two action categories, gameplay actions and UI, valued 0 and 1.
/// </summary>
public enum InputActionCategory
{
    Action = 0,
    UI = 1,
}
