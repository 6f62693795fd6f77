/*
 * ScriptableObject holding references to shared settings, skins, UI colours, layer masks, prefabs
 * and character selection objects, grouped under inspector headers. ProjectAssets creates it in
 * memory, and FillBlank gives its unset public ScriptableObject fields new instances and its null
 * arrays empty ones.
 */
using DepricatedRetimed.References;
using UnityEngine;

public class AssetsReferences : ScriptableObject
{
	[Header("Settings")]
	public PoolSizes PoolSizes;
	public LevelSettings LevelSettings;
	public UISettings UISettings;
	public SoundEffectSettings AudioSettings;
	public ServerSettings ChinaServerSettings;
	public AnimationsSettings AnimationsSettings;
	public AmmunitionSettings AmmunitionSettings;
	public PlayerInputSettings PlayerInputSetting;
	public GrassSettings GeneralGrassSettings;
	public BulletTrailSettings GeneralBulletSettings;
	public IcicleTimingSettings IcicleSettings;
	public CameraBoundsSetting DefaultCamerSetting;
	public ScreenshakeSetting PlayerDeathScreenshake;
	/// <summary>
	/// Layer masks and colours are value types, so FillBlank never fills them and they stay at
	/// their default values unless set elsewhere.
	/// </summary>
	public LayerMask LevelMask;
	public LayerMask ArrowBlockMask;

	[Header("Skins")]
	public CharacterSkin[] CharacterSkins;
	public ColorSkin[] ColorSkins;
	public Sprite[] TeamIcons;
	public Color UIBlack;
	public Color UIPink;

	[Header("Prefabs")]
	public PlayerReferences PlayerPrefab;
	public IngameUI IngameUI;
	public QuickChatSelection QuickChatSelection;
	public AudioSource AudioSourcePrefab;
	public BulletReference Bullet;
	public BallReference Ball;
	public MeshRenderer BulletRipple;
	public DestructionPieceReference DestructionPiecePrefab;
	public SlowmotionReferences SlowmotionBubble;

	[Header("Character Selection")]
	public GameObject DefaultPipeLit;
	public GameObject DefaultPipeUnlit;
	public GameObject[] TeamPipes;
	public GameObject[] DefaultRoomLit;
	public GameObject[] DefaultRoomsUnlit;
	public GameObject[] EmptyRoom;
	public GameObject OptionsBanner;
	public GameObject Platform;
}
