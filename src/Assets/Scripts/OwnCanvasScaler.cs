/// <summary>
/// Holds a single global UI scale factor, 1 by default, shared by all readers.
/// </summary>
public static class OwnCanvasScaler
{
    public static float GlobalScaleFactor = 1;
}
