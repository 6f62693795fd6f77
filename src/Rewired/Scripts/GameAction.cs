/// <summary>
/// Game actions with fixed, non-consecutive integer values.
/// </summary>
public enum GameAction
{
    Pause = 5,
    WorldPause = 6,
    UIAbort = 10,
    UIChangeModifier = 14,
}
