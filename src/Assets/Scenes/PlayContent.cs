/*
 * Fills the assets and game settings with gameplay content: input thresholds, six color skins, and
 * four character skins with two subskins each. It also sets per-skin Quantum settings, prefab
 * factories for player, character, UI, bullets and effects, and pool sizes. Animation names come
 * from CharacterAnimationType, lower-cased. The Unity skin animation list, the Quantum animation
 * data and the Spine skeleton animations all use that one name list. Character prefabs get a
 * skeleton with "body" and "arm" bones, a rectangular hitbox and an arm chain.
 */
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum.Retimed.Assets;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class PlayContent
{
	public const int BULLET_COUNT = 6;
	public const int SCORE_COUNT = 5;

	static readonly string[] SkinNames = { "Reaper", "Pirate", "Samurai", "Ninja" };
	/// <summary>
	/// Built once from the enum's member names, each lower-cased.
	/// </summary>
	static readonly string[] AnimationNames = System.Array.ConvertAll(System.Enum.GetNames(typeof(Quantum.CharacterAnimationType)), n => n.ToLowerInvariant());
	/// <summary>
	/// Six colors give six color skins. Skin i uses color i as its default, which needs at least as
	/// many colors as skins (6 against 4).
	/// </summary>
	static readonly Color[] Colors = { new Color(0.3f, 0.8f, 0.3f), new Color(1f, 0.85f, 0.2f), new Color(0.9f, 0.25f, 0.25f), new Color(0.25f, 0.5f, 1f), new Color(0.8f, 0.4f, 0.9f), new Color(1f, 0.55f, 0.2f) };

	public static void Fill(AssetsReferences assets, GameSettingsScriptableObject settings)
	{
		assets.PlayerInputSetting.HorizontalInputThreshold = 0.3f;
		assets.PlayerInputSetting.AimInputThreshold = 0.3f;
		assets.PlayerInputSetting.DuckingThreshold = -0.5f;
		assets.PlayerInputSetting.MouseAimDistance = 5;
		assets.GeneralGrassSettings.GrassAngle = AnimationCurve.Linear(-1, -1, 1, 1);
		assets.UIBlack = Color.black;
		assets.UIPink = new Color(1f, 0.4f, 0.7f);

		assets.ColorSkins = new ColorSkin[Colors.Length];
		for (int i = 0; i < Colors.Length; i++)
		{
			ColorSkin color = Asset<ColorSkin>("Color " + i);
			color.Color = Colors[i];
			// Multiplying a Color by a float scales all four channels, alpha included. For
			// example, (0.3, 0.8, 0.3, 1) becomes (0.15, 0.4, 0.15, 0.5).
			color.DarkColor = Colors[i] * 0.5f;
			color.Bullet = BlankSprite(color.name + " Bullet");
			color.Icicle = BlankSprite(color.name + " Icicle");
			color.BrokenIciclePieces = new[] { BlankSprite(color.name + " IciclePiece") };
			assets.ColorSkins[i] = color;
		}
		assets.TeamIcons = new[] { BlankSprite("TeamIcon 0"), BlankSprite("TeamIcon 1") };

		// Both arrays are filled in step, so index i refers to the same skin in each; Program's
		// printout relies on this.
		assets.CharacterSkins = new CharacterSkin[SkinNames.Length];
		settings.CharacterSkinSettings = new CharacterSkinSettingAsset[SkinNames.Length];
		for (int i = 0; i < SkinNames.Length; i++)
		{
			assets.CharacterSkins[i] = Skin(i);
			settings.CharacterSkinSettings[i] = Asset<CharacterSkinSettingAsset>(SkinNames[i] + "Settings");
			// Each skin's settings get their own array from AnimationData, with every duration set
			// to 1.
			settings.CharacterSkinSettings[i].Value.AnimationSettings.Animations = AnimationData();
		}
		// FP._0_50 is 0.5, so the player box is 0.5 by 1 in half-extents. That matches the 1-by-2
		// hitbox polygon given to characters below.
		settings.PlayerSettings.Value.Shape.BoxExtents = new FPVector2(FP._0_50, 1);
		settings.AnimationSettings.Value.DashFadeDuration = FP._0_50;

		assets.PlayerPrefab = Engine.Prefab(Player);
		assets.IngameUI = Engine.Prefab(IngameUI);
		assets.QuickChatSelection = Engine.Prefab(QuickChat);
		assets.Bullet = Engine.Prefab(Bullet);
		assets.Ball = Engine.Prefab(() => new GameObject("Ball").AddComponent<BallReference>());
		assets.BulletRipple = Engine.Prefab(() => new GameObject("BulletRipple").AddComponent<MeshRenderer>());
		assets.DestructionPiecePrefab = Engine.Prefab(DestructionPiece);
		assets.SlowmotionBubble = Engine.Prefab(SlowmotionBubble);

		assets.PoolSizes.Entity = 64;
		assets.PoolSizes.BulletReferences = 12;
		assets.PoolSizes.BallReferences = 2;
		assets.PoolSizes.BulletRipples = 8;
		// Five component pools, each of size 16.
		assets.PoolSizes.Components = new[] { 16, 16, 16, 16, 16 };
	}

	static CharacterSkin Skin(int index)
	{
		string name = SkinNames[index];
		CharacterSkin skin = Asset<CharacterSkin>(name);
		skin.Name = name;
		skin.SkinPrefix = name.ToLowerInvariant();
		// Skin i defaults to color skin i, so Reaper gets color 0 and Ninja gets color 3.
		skin.DefaultColorSkinID = index;
		skin.Subskins = new Subskin[2];
		for (int i = 0; i < skin.Subskins.Length; i++)
		{
			Subskin subskin = Asset<Subskin>(name + " " + i);
			// The postfix is the subskin index, "0" or "1".
			subskin.SkinPostfix = i.ToString();
			subskin.Selectable = true;
			subskin.HeadAlive = BlankSprite(subskin.name + " HeadAlive");
			subskin.HeadDead = BlankSprite(subskin.name + " HeadDead");
			subskin.HeadAliveWithoutBorder = BlankSprite(subskin.name + " Head");
			skin.Subskins[i] = subskin;
		}
		foreach (string animation in AnimationNames)
			skin.AnimationSettings.Animations.Add(new AnimationData { Name = animation, Loop = true, Speed = 1 });
		// The lambda captures name, so each prefab builds a character for its own skin.
		skin.CharacterPrefab = Engine.Prefab(() => Character(name));
		return skin;
	}

	static CharacterAnimationSettings.AnimationData[] AnimationData()
	{
		// Returns a new array on each call, so no two skin settings share animation instances.
		CharacterAnimationSettings.AnimationData[] animations = new CharacterAnimationSettings.AnimationData[AnimationNames.Length];
		for (int i = 0; i < AnimationNames.Length; i++)
			animations[i] = new CharacterAnimationSettings.AnimationData { Name = AnimationNames[i], Duration = 1, Loop = true, Speed = 1 };
		return animations;
	}

	static CharacterReferences Character(string name)
	{
		CharacterReferences character = new GameObject(name).AddComponent<CharacterReferences>();
		Transform t = character.transform;
		character.SkeletonAnimation = new GameObject("Skeleton").AddComponent<SkeletonAnimation>();
		character.SkeletonAnimation.transform.SetParent(t, false);
		character.SkeletonAnimation.skeletonDataAsset = Asset<SkeletonDataAsset>(name + " SkeletonData");
		SkeletonData data = character.SkeletonAnimation.skeletonDataAsset.GetSkeletonData(false);
		// Adds "body" at y = 1 and "arm" at y = 1.5. The utility bones below look these bones up
		// by those names.
		data.Bones.Add(new BoneData { Index = 1, Name = "body", Y = 1 });
		data.Bones.Add(new BoneData { Index = 2, Name = "arm", Y = 1.5f });
		foreach (string animation in AnimationNames)
			data.Animations.Add(new Spine.Animation(animation, 1));
		// SkeletonUtility links SkeletonUtilityBone children to this SkeletonAnimation's skeleton;
		// UtilityBone creates those children with a boneName.
		character.gameObject.AddComponent<SkeletonUtility>().skeletonRenderer = character.SkeletonAnimation;
		character.Ghosts = new[] { character.SkeletonAnimation.gameObject.AddComponent<SkeletonGhost>() };
		character.Parts = new[] { World(t, "Part").AddComponent<MeshFilter>() };
		character.RenderParts = new[] { character.Parts[0].gameObject.AddComponent<MeshRenderer>() };
		character.HitBoxes = new[] { UtilityBone(t, "Body", "body").gameObject.AddComponent<PolygonCollider2D>() };
		// A rectangle 1 wide and 2 tall, centered on the Body utility bone.
		character.HitBoxes[0].points = new[] { new Vector2(-0.5f, -1), new Vector2(0.5f, -1), new Vector2(0.5f, 1), new Vector2(-0.5f, 1) };
		character.ArmRoot = UtilityBone(t, "ArmRoot", "arm");
		character.IKArm = World(character.ArmRoot, "IKArm").transform;
		// The chain is ArmRoot, then IKArm, then IKHand, each a child of the one before.
		character.IKHand = World(character.IKArm, "IKHand").transform;
		return character;
	}

	static Transform UtilityBone(Transform parent, string name, string boneName)
	{
		SkeletonUtilityBone bone = World(parent, name).AddComponent<SkeletonUtilityBone>();
		bone.boneName = boneName;
		return bone.transform;
	}

	static PlayerReferences Player()
	{
		PlayerReferences player = new GameObject("Player").AddComponent<PlayerReferences>();
		Transform t = player.transform;
		player.Root = World(t, "Root").transform;
		player.RigidBody = player.gameObject.AddComponent<Rigidbody2D>();
		player.Arrow = World(t, "Arrow").transform;
		player.ArrowSprite = player.Arrow.gameObject.AddComponent<SpriteRenderer>();
		player.MouseCross = World(t, "MouseCross").transform;
		player.MouseCrossSprite = player.MouseCross.gameObject.AddComponent<SpriteRenderer>();
		// Both sliding objects start inactive.
		player.SlidingRight = World(t, "SlidingRight", false);
		player.SlidingLeft = World(t, "SlidingLeft", false);
		player.Slide = player.gameObject.AddComponent<AudioSource>();
		player.Bullets = new List<SpriteRenderer>();
		// BULLET_COUNT sprites, all parented under Root rather than the player itself.
		for (int i = 0; i < BULLET_COUNT; i++)
			player.Bullets.Add(World(player.Root, "Bullet " + i).AddComponent<SpriteRenderer>());
		return player;
	}

	static IngameUI IngameUI()
	{
		// The RectTransform is given to the GameObject constructor, so the object is created with
		// a RectTransform rather than a plain Transform.
		IngameUI ui = new GameObject("IngameUI", typeof(RectTransform)).AddComponent<IngameUI>();
		Transform t = ui.transform;
		ui.Canvas = ui.gameObject.AddComponent<Canvas>();
		ui.StartCountdown = Countdown(t, "StartCountdown");
		ui.OvertimeCountdown = Countdown(t, "OvertimeCountdown");
		ui.Scores = new ScoreReference[SCORE_COUNT];
		for (int i = 0; i < SCORE_COUNT; i++)
			ui.Scores[i] = Score(t, i);
		ui.RoundCapText = Child(t, "RoundCap").AddComponent<TextMeshProUGUI>();
		ui.WaveCountText = Child(t, "WaveCount").AddComponent<TextMeshProUGUI>();
		ui.ModifierRoot = Child(t, "Modifier", false);
		ui.BulletSpeedText = Child(ui.ModifierRoot.transform, "BulletSpeed").AddComponent<TextMeshProUGUI>();
		ui.AmmunitionRespawnDurationText = Child(ui.ModifierRoot.transform, "AmmunitionRespawn").AddComponent<TextMeshProUGUI>();
		ui.RoundTimer = Child(t, "RoundTimer", false);
		ui.RoundTimerTextRoot = Child(ui.RoundTimer.transform, "TextRoot");
		ui.RoundTimerText = Child(ui.RoundTimerTextRoot.transform, "Text").AddComponent<TextMeshProUGUI>();
		ui.Overtime = Child(ui.RoundTimer.transform, "Overtime", false);
		ui.MessageRoot = (RectTransform)Child(t, "Message", false).transform;
		ui.MessageText = Text(ui.MessageRoot, "");
		return ui;
	}

	/// <summary>
	/// Public so other builders can reuse it. Each countdown gets a CountdownAnimation that calls
	/// back into it every StepDuration seconds while active.
	/// </summary>
	public static Countdown Countdown(Transform parent, string name)
	{
		Countdown countdown = Child(parent, name, false).AddComponent<Countdown>();
		countdown.Text = countdown.gameObject.AddComponent<TextMeshProUGUI>();
		countdown.BackgroundText = Child(countdown.transform, "Background").AddComponent<TextMeshProUGUI>();
		countdown.AudioSource = countdown.gameObject.AddComponent<AudioSource>();
		countdown.Animation = countdown.gameObject.AddComponent<Animator>();
		countdown.gameObject.AddComponent<CountdownAnimation>().Countdown = countdown;
		return countdown;
	}

	static ScoreReference Score(Transform parent, int index)
	{
		ScoreReference score = Child(parent, "Score " + index, false).AddComponent<ScoreReference>();
		Transform t = score.transform;
		score.Color = score.gameObject.AddComponent<Image>();
		score.TeamImage = Child(t, "TeamImage").AddComponent<Image>();
		score.CharacterImage = Child(t, "CharacterImage").AddComponent<Image>();
		score.InfinityStar = Child(t, "InfinityStar").AddComponent<Image>();
		// BOXScores is sized by Game.MAX_PLAYABLE_ROUNDS; stars and heads use fixed counts of 3
		// and 5.
		score.BOXScores = Images(t, "BOXScore", Game.MAX_PLAYABLE_ROUNDS);
		score.Stars = Images(t, "Star", 3);
		score.Heads = Images(t, "Head", 5);
		score.NameText = Child(t, "Name").AddComponent<TextMeshProUGUI>();
		score.ScoreText = Child(t, "Score").AddComponent<TextMeshProUGUI>();
		return score;
	}

	static Image[] Images(Transform parent, string name, int count)
	{
		Image[] images = new Image[count];
		for (int i = 0; i < count; i++)
		{
			images[i] = Child(parent, name + " " + i).AddComponent<Image>();
			// Every image starts disabled.
			images[i].enabled = false;
		}
		return images;
	}

	static QuickChatSelection QuickChat()
	{
		QuickChatSelection selection = new GameObject("QuickChatSelection").AddComponent<QuickChatSelection>();
		// One MultiText per entry in UISystem.QuickChatActions.
		selection.QuickChats = new MultiText[UISystem.QuickChatActions.Length];
		for (int i = 0; i < selection.QuickChats.Length; i++)
		{
			MultiText text = Text(selection.transform, "");
			text.Root = text.gameObject;
			// Uses the TMPText and TMPBackground objects filled in by Text, and gives each its own
			// Localize. The root is left inactive.
			text.LocalizeText = text.TMPText.gameObject.AddComponent<I2.Loc.Localize>();
			text.LocalizeBackground = text.TMPBackground.gameObject.AddComponent<I2.Loc.Localize>();
			text.Root.SetActive(false);
			selection.QuickChats[i] = text;
		}
		return selection;
	}

	static BulletReference Bullet()
	{
		BulletReference bullet = new GameObject("Bullet").AddComponent<BulletReference>();
		bullet.Renderer = bullet.gameObject.AddComponent<SpriteRenderer>();
		bullet.LineRenderers = new[] { World(bullet.transform, "Trail").AddComponent<LineRenderer>() };
		return bullet;
	}

	static DestructionPieceReference DestructionPiece()
	{
		DestructionPieceReference piece = new GameObject("DestructionPiece").AddComponent<DestructionPieceReference>();
		piece.Filter = piece.gameObject.AddComponent<MeshFilter>();
		piece.Renderer = piece.gameObject.AddComponent<MeshRenderer>();
		return piece;
	}

	static DepricatedRetimed.References.SlowmotionReferences SlowmotionBubble()
	{
		var bubble = new GameObject("SlowmotionBubble").AddComponent<DepricatedRetimed.References.SlowmotionReferences>();
		bubble.Circle = World(bubble.transform, "Circle", false);
		bubble.SlomotionStart = bubble.gameObject.AddComponent<AudioSource>();
		bubble.SlomotionLoop = World(bubble.transform, "Loop").AddComponent<AudioSource>();
		return bubble;
	}

	static GameObject World(Transform parent, string name, bool active = true)
	{
		GameObject child = new GameObject(name);
		// worldPositionStays false keeps the child at the parent's local origin. The requested
		// active state is applied before the object is returned.
		child.transform.SetParent(parent, false);
		child.SetActive(active);
		return child;
	}
}
