/// <summary>
/// Groups the base skin, subskin and color skin for a player.
/// </summary>
public class PlayerSkinReferences
{
    public CharacterSkin BaseSkin;
    public Subskin Subskin;
    public ColorSkin Color;
}
