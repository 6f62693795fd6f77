/// <summary>
/// Three input cases: all, controller only or mouse only.
/// </summary>
public enum InteractionType
{
    All,
    ControllerOnly,
    MouseOnly,
}
