/// <summary>
/// Three cases, Never, ControllerOnly and Allways, valued 0 to 2 in order.
/// </summary>
public enum EForeActiveElement
{
    Never,
    ControllerOnly,
    Allways,
}
