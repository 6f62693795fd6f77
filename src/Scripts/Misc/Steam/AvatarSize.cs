/// <summary>
/// Three sizes with explicit values 0 to 2: Small, Medium, Large.
/// </summary>
public enum AvatarSize
{
	Small = 0,
	Medium = 1,
	Large = 2,
}
