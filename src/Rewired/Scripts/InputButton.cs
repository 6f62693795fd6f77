/// <summary>
/// Buttons identified by fixed, non-consecutive integer values.
/// </summary>
public enum InputButton
{
    Join = 7,
    Invite = 19,
}
