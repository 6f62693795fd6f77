/*
 * Builds the in-game UI for play in code: the play state screen, chat, network messages, the pause
 * overlay, the leave confirmation and the resume screen. Each piece is wired into
 * MainSceneReferences or into another piece. Build is the entry point. It creates the pause
 * overlay before the leave confirmation because the confirmation's Yes button calls the overlay's
 * LeaveConfirmed. All objects come from the SceneBuilder helpers, so the strings passed here are
 * child object names and button labels.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class PlayScreens
{
	public static void Build(Transform root, Transform canvas)
	{
		MainSceneReferences references = root.GetComponent<MainSceneReferences>();
		references.Play = Screen<PlayState>(root);
		// Keeps a CharacterSelection reference that is already set. Only when it is null does it
		// search the root's children, and the true argument includes inactive ones.
		references.CharacterSelection = references.CharacterSelection ?? root.GetComponentInChildren<CharacterSelection>(true);
		references.Chat = Chat(canvas);
		references.NetworkMessages = NetworkMessages(canvas);
		PauseOverlay pause = PauseMenu(canvas);
		LeaveConfirmation(canvas, pause);
		PauseResume(canvas);
	}

	static PauseOverlay PauseMenu(Transform canvas)
	{
		// One panel serves three pause states, so the same overlay shows when pausing during play,
		// character selection or level selection.
		UIPanel panel = Panel(canvas, "PauseOverlay", EGameState.PauseMenu, EGameState.CharacterSelectionPause, EGameState.LevelSelectionPause);
		Transform t = panel.transform;
		PauseOverlay pause = panel.gameObject.AddComponent<PauseOverlay>();
		SetPauseMenuButtons buttons = panel.gameObject.AddComponent<SetPauseMenuButtons>();
		pause.Root = Child(t, "Root");
		pause.Title = Child(pause.Root.transform, "Title").AddComponent<Localize>();
		pause.TitleText = pause.Title.gameObject.AddComponent<TextMeshProUGUI>();
		pause.SubTitle = Child(pause.Root.transform, "SubTitle").AddComponent<Text>();
		pause.DisconnectColor = new Color(1f, 0.3f, 0.3f);
		pause.ChangedModifierRoot = Child(pause.Root.transform, "ChangedModifiers", false);
		// Four text slots, created as children "Modifier 0" to "Modifier 3" under a modifier root
		// that starts inactive.
		pause.ChangedModifierTexts = new TextMeshProUGUI[4];
		for (int i = 0; i < pause.ChangedModifierTexts.Length; i++)
			pause.ChangedModifierTexts[i] = Child(pause.ChangedModifierRoot.transform, "Modifier " + i).AddComponent<TextMeshProUGUI>();

		Button(t, "Menu/Resume", pause.Resume);
		// Retry, level selection, main menu and leave are stored as GameObjects. The resume button
		// is not stored, and ChangeCharacterButton keeps the button component itself.
		pause.RetryButton = Button(t, "Menu/Retry", pause.Restart).gameObject;
		pause.LevelSelectionButton = Button(t, "Menu/LevelSelection", pause.GoToLevelSelection).gameObject;
		pause.CharacterSelectionButton = Button(t, "Menu/CharacterSelection", pause.GoToCharacterSelection).gameObject;
		pause.ChangeCharacterButton = Button(t, "Menu/ChangeCharacter", pause.ChangeCharacter);
		// MainMenu and Leave both call the same Leave handler.
		pause.MainMenuButton = Button(t, "Menu/MainMenu", pause.Leave).gameObject;
		pause.LeaveButton = Button(t, "Menu/Leave", pause.Leave).gameObject;

		// Each list handed to SetPauseMenuButtons holds exactly one entry, the matching button
		// created above.
		buttons.MainMenuButtons = new[] { pause.MainMenuButton };
		buttons.LeaveButtons = new[] { pause.LeaveButton };
		buttons.LevelSelectionButtons = new[] { pause.LevelSelectionButton };
		buttons.RetryButtons = new[] { pause.RetryButton };
		return pause;
	}

	static void LeaveConfirmation(Transform canvas, PauseOverlay pause)
	{
		Transform t = Panel(canvas, "LeaveConfirmation", EGameState.LeaveConfirmation).transform;
		Text(t, "Menu/LeaveConfirmation");
		Button(t, "Menu/Yes", pause.LeaveConfirmed);
		// No goes back through the game's navigation instead of to a fixed state.
		Button(t, "Menu/No", () => Game.Current.NavigateBack());
	}

	static void PauseResume(Transform canvas)
	{
		PauseResume resume = Screen<PauseResume>(canvas);
		resume.Title = Child(resume.transform, "Title").AddComponent<Localize>();
		resume.Instruction = Child(resume.transform, "Instruction").AddComponent<Localize>();
		resume.Animation = resume.gameObject.AddComponent<Animator>();
		// Five player slots, named "Player 0" to "Player 4", each with enabled and disabled head
		// images and disconnected and ready labels.
		resume.PlayerUIs = new PlayerResume[5];
		for (int i = 0; i < resume.PlayerUIs.Length; i++)
		{
			PlayerResume player = Child(resume.transform, "Player " + i).AddComponent<PlayerResume>();
			player.HeadEnabled = Child(player.transform, "HeadEnabled").AddComponent<Image>();
			player.HeadDisabled = Child(player.transform, "HeadDisabled").AddComponent<Image>();
			player.LabelDisconnected = Child(player.transform, "Disconnected").AddComponent<TextMeshProUGUI>();
			player.LabelReady = Child(player.transform, "Ready").AddComponent<TextMeshProUGUI>();
			resume.PlayerUIs[i] = player;
		}
	}

	static Chat Chat(Transform canvas)
	{
		GameObject go = Child(canvas, "Chat", false);
		Chat chat = go.AddComponent<Chat>();
		chat.Root = Child(go.transform, "Entries", false).transform;
		chat.MaxEntryCount = 4;
		chat.StayDuration = 4;
		// The prefab factory builds a loose ChatEntry object with a RectTransform and icon, name
		// and localized text children.
		chat.Prefab = Engine.Prefab(() =>
		{
			ChatEntry entry = new GameObject("ChatEntry", typeof(RectTransform)).AddComponent<ChatEntry>();
			entry.Icon = Child(entry.transform, "Icon").AddComponent<Image>();
			entry.Name = Child(entry.transform, "Name").AddComponent<Text>();
			entry.Text = Child(entry.transform, "Text").AddComponent<Localize>();
			return entry;
		});
		// The chat object was created inactive and is only activated here, so the Chat component's
		// Awake and OnEnable run after Root, the limits and Prefab are assigned.
		go.SetActive(true);
		return chat;
	}

	static NetworkMessages NetworkMessages(Transform canvas)
	{
		NetworkMessages messages = Child(canvas, "NetworkMessages").AddComponent<NetworkMessages>();
		messages.EventShowDuration = 3;
		// The message canvas starts hidden. The localized text and the animated dots sit under it.
		messages.Canvas = Child(messages.transform, "Canvas", false);
		messages.Text = Child(messages.Canvas.transform, "Text").AddComponent<Localize>();
		messages.DotsAnimation = Child(messages.Canvas.transform, "Dots").AddComponent<TextMeshProUGUI>().gameObject.AddComponent<AnimateDots>();
		return messages;
	}
}
