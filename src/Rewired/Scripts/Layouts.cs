/// <summary>
/// Layout choices: Default, plus horizontal and vertical Switch variants.
/// </summary>
public enum Layouts
{
    Default = 0,
    Switch_Horizonatl = 1,
    Switch_Vertical = 2,
}
