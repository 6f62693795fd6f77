/*
 * Builds the level-selection screen on the canvas. The buttons are sized from the level list in
 * the Game's assets, read by reflection from Game's non-public "_assetsInspector" field. MainScene
 * sets that field before calling this, so the order of those calls matters. A left column holds
 * one button per level, and a right panel holds preview, ban, description, story-mode difficulty
 * controls and the start button. A championship strip holds three level slots.
 */
using System.Reflection;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class LevelSelectionScreen
{
	static readonly string[] Difficulties = { "Menu/Rookie", "Menu/Pro", "Menu/BulletMaster" };

	public static void Build(Transform root, Transform canvas)
	{
		// Throws if root has no Game component, if no such field exists, or if the field is still
		// unset when Levels is read on the next line.
		AssetsReferences assets = (AssetsReferences)typeof(Game).GetField("_assetsInspector", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(root.GetComponent<Game>());
		LevelInfo[] levels = assets.LevelSettings.Levels;

		LevelSelection selection = Screen<LevelSelection>(canvas);
		Transform t = selection.transform;
		selection.Canvas = selection.gameObject.AddComponent<Canvas>();

		Transform buttons = Child(t, "Levels").transform;
		buttons.localPosition = new Vector3(-700, 0, 0);
		// One button per level, named by its DisplayName, so the five levels give five buttons in
		// the "Levels" column at x = -700.
		selection.Buttons = new LevelSelectionButton[levels.Length];
		for (int i = 0; i < levels.Length; i++)
		{
			LevelSelectionButton button = Element<LevelSelectionButton>(buttons, levels[i].DisplayName);
			button.HoverArea = (RectTransform)button.transform;
			button.Lock = Child(button.transform, "Lock", false);
			button.RankText = Label(button.transform, "Rank");
			// The rank Animator sits on the same object as the rank text.
			button.RankAnimation = button.RankText.gameObject.AddComponent<Animator>();
			selection.Buttons[i] = button;
		}

		selection.TurnBanner = Child(t, "TurnBanner", false);
		selection.TurnMessage = selection.TurnBanner.AddComponent<TextMeshProUGUI>();
		selection.TurnMessageLocalize = selection.TurnBanner.AddComponent<Localize>();
		selection.TurnMessageParams = selection.TurnBanner.AddComponent<LocalizationParamsManager>();
		selection.CountdownRoot = Child(t, "Countdown", false);
		selection.CountdownText = selection.CountdownRoot.AddComponent<TextMeshProUGUI>();

		Transform panel = Child(t, "SelectedLevel").transform;
		panel.localPosition = new Vector3(700, 0, 0);
		selection.SelectedLevelPanel = panel.gameObject;
		selection.Preview = Child(panel, "Preview").AddComponent<RawImage>();
		selection.Lock = Child(panel, "Lock", false);
		selection.BanBanner = Child(panel, "BanBanner", false);
		selection.BanMessage = Localized(selection.BanBanner.transform, "BanMessage", "Menu/Ban");
		selection.Description = Localized(panel, "Description", "");
		selection.DescriptionText = selection.Description.GetComponent<TextMeshProUGUI>();
		selection.DescripctionReplacementSpace = Child(panel, "DescriptionReplacementSpace", false);
		selection.StoryModeLines = Child(panel, "StoryModeLines", false);
		// The icon arrays and the difficulty buttons are all sized from Difficulties, so adding a
		// term there grows all three together.
		selection.IconBackgrounds = new Image[Difficulties.Length];
		selection.Icons = new Image[Difficulties.Length];
		for (int i = 0; i < Difficulties.Length; i++)
		{
			// Each Icon is nested inside its IconBackground, which hangs under StoryModeLines.
			selection.IconBackgrounds[i] = Child(selection.StoryModeLines.transform, "IconBackground " + i).AddComponent<Image>();
			selection.Icons[i] = Child(selection.IconBackgrounds[i].transform, "Icon").AddComponent<Image>();
		}

		selection.StoryModeRoot = Child(panel, "StoryMode", false);
		Transform difficulties = Child(selection.StoryModeRoot.transform, "Difficulties").transform;
		selection.DifficultyButtons = new UIElement[Difficulties.Length];
		for (int i = 0; i < Difficulties.Length; i++)
		{
			// The difficulty's localization term is passed as the element name.
			UIButton button = Element<UIButton>(difficulties, Difficulties[i]);
			button.HoverArea = (RectTransform)button.transform;
			selection.DifficultyButtons[i] = button;
		}
		selection.BestTime = Label(selection.StoryModeRoot.transform, "BestTime");
		selection.Rank = Label(selection.StoryModeRoot.transform, "Rank");

		UIButton start = Element<UIButton>(panel, "Menu/Start");
		start.transform.localPosition = new Vector3(0, -400, 0);
		selection.StartButton = start;
		selection.StartButtonText = start.Label.gameObject.AddComponent<Localize>();
		// Expects the object built by Element to have a child named "Background" that carries an
		// Image. Otherwise Find returns null and the GetComponent call throws.
		selection.StartButtonBackground = start.transform.Find("Background").GetComponent<Image>();
		// Only the GameObject is stored, not the Localize component.
		selection.Modifierprompt = Localized(t, "ModifierPrompt", "Menu/ChangeModifier").gameObject;

		selection.ChampionShipLevelRoot = Child(t, "ChampionshipLevels", false);
		// A fixed three slots, independent of the number of levels.
		selection.ChampionShipLevels = new ChampionshipLevel[3];
		for (int i = 0; i < selection.ChampionShipLevels.Length; i++)
		{
			ChampionshipLevel level = Child(selection.ChampionShipLevelRoot.transform, "ChampionshipLevel " + i).AddComponent<ChampionshipLevel>();
			level.Animation = level.gameObject.AddComponent<Animator>();
			level.PreviewImage = Child(level.transform, "Preview").AddComponent<RawImage>();
			level.PreviewImageGrey = Child(level.transform, "PreviewGrey").AddComponent<RawImage>();
			level.Rank = Label(level.transform, "Rank");
			level.LevelName = Localized(level.transform, "LevelName", "");
			selection.ChampionShipLevels[i] = level;
		}
		selection.PlayText = Localized(selection.ChampionShipLevelRoot.transform, "PlayText", "Menu/Play").GetComponent<TextMeshProUGUI>();
	}

	static TextMeshProUGUI Label(Transform parent, string name)
	{
		return Child(parent, name).AddComponent<TextMeshProUGUI>();
	}

	static Localize Localized(Transform parent, string name, string term)
	{
		// Label creates the child and its TextMeshProUGUI first. The Localize component is added
		// to that same object and given its term through mTerm. Description and LevelName pass an
		// empty term.
		Localize localize = Label(parent, name).gameObject.AddComponent<Localize>();
		localize.mTerm = term;
		return localize;
	}
}
