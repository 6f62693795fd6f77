/// <summary>
/// Four distinct values; Neutral equals Default and SemiActive equals Inactive.
/// </summary>
public enum UIElementState
{
    Default = 0,
    Neutral = Default,
    Hover = 1,
    Press = 2,
    Inactive = 3,
    SemiActive = Inactive,
}
