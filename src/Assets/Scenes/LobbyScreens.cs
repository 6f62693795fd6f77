/*
 * Builds the online lobby UI: a Steam object with its wrapper components, and a private-lobby
 * screen with four friend rows. It also builds the duel, free-for-all and teams selection panel,
 * the community-event entry screen and the community-event lobby. Button callbacks are lambdas or
 * method groups bound to components created here, so each component is added before its buttons
 * are wired.
 */
using I2.Loc;
using Quantum.Retimed.Assets;
using Steam;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class LobbyScreens
{
	/// <summary>
	/// Sizes the private-lobby image and friend arrays and the community screen's unselected player
	/// buttons.
	/// </summary>
	public const int LOBBY_SLOTS = 4;

	public static void Build(Transform root, Transform canvas)
	{
		GameObject steam = Child(root, "Steam");
		steam.AddComponent<SteamWrapper>();
		steam.AddComponent<SteamStatsWrapper>();
		steam.AddComponent<SendLobbyLeaderState>();

		PrivateLobbyState lobby = Screen<PrivateLobbyState>(canvas);
		Transform lobbyPanel = Panel(lobby.transform, "Panel", EGameState.PrivateLobby).transform;
		PrivateLobbyUI lobbyUI = lobby.gameObject.AddComponent<PrivateLobbyUI>();
		lobbyUI.ControllerIcon = BlankSprite("ControllerIcon");
		lobbyUI.KeyboardIcon = BlankSprite("KeyboardIcon");
		lobbyUI.PlaceHolderImages = new Texture2D[LOBBY_SLOTS];
		lobbyUI.PlayerUIs = new FriendUI[LOBBY_SLOTS];
		for (int i = 0; i < LOBBY_SLOTS; i++)
		{
			// Each slot gets its own 1x1 texture in PlaceHolderImages, named by its index.
			lobbyUI.PlaceHolderImages[i] = new Texture2D(1, 1) { name = "PlaceHolder " + i };
			// Friend rows stack downward 120 units apart, at y = 0, -120, -240 and -360.
			lobbyUI.PlayerUIs[i] = Friend(lobbyPanel, i);
		}
		lobby.ContinueButtons = new[] { StateButton(lobbyPanel, "Menu/Continue", EGameState.OnlineModeSelection) };
		// Game.Current is resolved when the button is clicked, not at build time.
		lobby.SingleplayerButton = Button(lobbyPanel, "Menu/Singleplayer", () => Game.Current.References.PrivateLobby.LeaveRemoteLobby());
		Element<BackButton>(lobbyPanel, "Menu/Back");
		lobby.VersionMissmatchRoot = Child(lobby.transform, "VersionMissmatch");
		lobby.AnyVersionMissmatch = Term(lobby.VersionMissmatchRoot.transform, "Menu/VersionMissmatch");
		lobby.OwnVersionMissmatch = Term(lobby.VersionMissmatchRoot.transform, "Menu/UpdateYourGame");
		lobby.Region = Term(lobby.transform, "Menu/Region").AddComponent<LocalizationParamsManager>();
		lobby.GameplayReferences = Gameplay(lobby.transform);

		Transform duelPanel = Panel(canvas, "TeamModeSelectionDuel", EGameState.TeamModeSelectionDuel).transform;
		TeamModeSelectionDuel duel = duelPanel.gameObject.AddComponent<TeamModeSelectionDuel>();
		// Each callback sets flags and values on the object it is given. Free for all sets
		// ChangeTeamMode but leaves TeamMode unassigned.
		duel.Duel = RoundSettingsButton(duelPanel, "Menu/Duel", EGameState.RoundModeSelection, c =>
		{
			c.ChangeTeamMode = true;
			c.TeamMode = TeamMode.Duel;
		});
		RoundSettingsButton(duelPanel, "Menu/FreeForAll", EGameState.RoundModeSelection, c => c.ChangeTeamMode = true);
		RoundSettingsButton(duelPanel, "Menu/Teams", EGameState.RoundModeSelection, c =>
		{
			c.ChangeTeamMode = true;
			c.TeamMode = TeamMode.Team;
		});
		Element<BackButton>(duelPanel, "Menu/Back");

		CommunityEventEnter enter = Child(canvas, "CommunityEventEnter").AddComponent<CommunityEventEnter>();
		Transform enterPanel = Panel(enter.transform, "Panel", EGameState.CommunityEventEnter).transform;
		UITextInput roomName = Element<UITextInput>(enterPanel, "Menu/RoomName");
		// The same InputField is stored both on the text input element and on
		// CommunityEventEnter.RoomName.
		roomName.Input = enter.RoomName = roomName.gameObject.AddComponent<InputField>();
		Button(enterPanel, "Menu/CreateRoom", enter.CreateRoom);
		Button(enterPanel, "Menu/JoinRoom", enter.JoinRoom);
		enter.BackButton = Element<BackButton>(enterPanel, "Menu/Back").gameObject;

		CommunityEventState community = Child(canvas, "CommunityEvent").AddComponent<CommunityEventState>();
		Transform communityPanel = Panel(community.transform, "Panel", EGameState.CommunityEvent).transform;
		community.LobbyName = Child(community.transform, "LobbyName").AddComponent<TextMeshProUGUI>();
		community.PlayerCount = Child(community.transform, "PlayerCount").AddComponent<TextMeshProUGUI>();
		community.PageIndex = Child(community.transform, "PageIndex").AddComponent<TextMeshProUGUI>();
		community.LobbyOwnerButton = PlayerButton(communityPanel, "Owner", false);
		community.UnselectedPlayerButtons = new PlayerSelectionButton[LOBBY_SLOTS];
		// Sized by CommunityEvent.MAX_SELECTABLE_PLAYERS. Unlike the unselected buttons, these
		// also get an empty-state object.
		community.SelectedPlayersButtons = new PlayerSelectionButton[CommunityEvent.MAX_SELECTABLE_PLAYERS];
		for (int i = 0; i < LOBBY_SLOTS; i++)
			community.UnselectedPlayerButtons[i] = PlayerButton(communityPanel, "Player " + i, false);
		for (int i = 0; i < CommunityEvent.MAX_SELECTABLE_PLAYERS; i++)
			community.SelectedPlayersButtons[i] = PlayerButton(communityPanel, "Selected " + i, true);
		// The page arrows pass -1 and +1 to ChangePageIndex.
		community.PlayerSelectionLeftArrow = Button(communityPanel, "Menu/PreviousPage", () => community.ChangePageIndex(-1)).gameObject;
		community.PlayerSelectionRightArrow = Button(communityPanel, "Menu/NextPage", () => community.ChangePageIndex(1)).gameObject;
		community.SearchButton = Button(communityPanel, "Menu/Search", community.StartPlay);
		community.BackButton = Element<BackButton>(communityPanel, "Menu/Back").gameObject;
		community.GameplayReferences = Gameplay(community.transform);
	}

	static FriendUI Friend(Transform panel, int index)
	{
		FriendUI friend = Child(panel, "Friend " + index).AddComponent<FriendUI>();
		friend.transform.localPosition = new Vector3(0, -index * 120, 0);
		friend.Button = Element<UIButton>(friend.transform, "Menu/Join");
		friend.Icon = Child(friend.transform, "Icon").AddComponent<RawImage>();
		friend.NameRoot = Child(friend.transform, "NameRoot");
		friend.Name = friend.NameRoot.AddComponent<Text>();
		friend.Master = Child(friend.transform, "Master");
		friend.JoinPrompt = Child(friend.transform, "JoinPrompt");
		friend.InvitePrompt = Child(friend.transform, "InvitePrompt");
		friend.DeleteIcon = Child(friend.transform, "DeleteIcon");
		return friend;
	}

	static PlayerSelectionButton PlayerButton(Transform panel, string name, bool withEmptyRoot)
	{
		PlayerSelectionButton button = Element<PlayerSelectionButton>(panel, name);
		button.Name = Child(button.transform, "Name").AddComponent<Text>();
		button.Icon = Child(button.transform, "Icon").AddComponent<RawImage>();
		button.IngameIcon = Child(button.transform, "Ingame");
		button.OwnerIcon = Child(button.transform, "Owner");
		button.AvatarSize = AvatarSize.Medium;
		if (withEmptyRoot)
			button.EmptyRoot = Child(panel, name + " Empty");
		return button;
	}

	static GameplaySelectionUIReferences Gameplay(Transform parent)
	{
		// Both lobby screens get their own copy of this block, built from the same three fixed
		// terms.
		GameObject root = Child(parent, "GameplaySelection", false);
		return new GameplaySelectionUIReferences
		{
			Root = root,
			OnlineModeText = Term(root.transform, "Menu/PrivateMatch").GetComponent<Localize>(),
			RoundModeText = Term(root.transform, "Menu/SingleMap").GetComponent<Localize>(),
			BOXText = Term(root.transform, "Menu/BO3").GetComponent<Localize>()
		};
	}

	static GameObject Term(Transform parent, string term)
	{
		// The child is named after the term itself, for example "Menu/Region". It carries both the
		// text and its Localize, so callers can fetch Localize back with GetComponent.
		GameObject text = Child(parent, term);
		text.AddComponent<TextMeshProUGUI>();
		text.AddComponent<Localize>().Term = term;
		return text;
	}
}
