/// <summary>
/// Four directions valued 0 to 3: Right, Left, Up, Down.
/// </summary>
public enum NavigationDirection
{
    Right,
    Left,
    Up,
    Down,
}
