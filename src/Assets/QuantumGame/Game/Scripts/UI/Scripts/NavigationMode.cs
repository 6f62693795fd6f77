/// <summary>
/// Three modes valued 0 to 2: Automatic, Explicit, None.
/// </summary>
public enum NavigationMode
{
    Automatic,
    Explicit,
    None,
}
