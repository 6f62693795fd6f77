using UnityEngine;

/// <summary>
/// An asset for one color variant: colors, bullet and icicle sprites, pipe prefab and ready banner.
/// </summary>
public class ColorSkin : ScriptableObject
{
	public Color Color;
	public Color DarkColor;
	public Sprite Bullet;
	public Sprite Icicle;
	public Sprite[] BrokenIciclePieces;
	public GameObject Pipe;
	public Sprite ReadyBanner;
	public float ReadyBannerTextAngle;
}
