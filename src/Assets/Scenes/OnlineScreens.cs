/*
 * Builds the online menus: mode selection with quick play, private match and community event, and
 * the quick-play panel wired to QuickPlay's toggle methods. It also adds a QuantumMultiplayer
 * object with its own level references and the "OnlineLobby" canvas root. LevelScenes registers
 * ONLINE_LOBBY_MAP as the map Guid for "OnlineLobby".
 */
using Quantum.Retimed.Assets;
using UnityEngine;
using static SceneBuilder;

public static class OnlineScreens
{
	public const string ONLINE_LOBBY_MAP = "44dafec9-c2b9-4754-9d08-15052725e115";

	public static void Build(Transform root, Transform canvas)
	{
		Transform onlineMode = Panel(canvas, "OnlineModeSelection", EGameState.OnlineModeSelection).transform;
		StateButton(onlineMode, "Menu/QuickPlay", EGameState.QuickPlay);
		// Private match flags level mode Online and an online-matchmaking change, then opens the
		// duel team-mode panel that LobbyScreens builds.
		RoundSettingsButton(onlineMode, "Menu/PrivateMatch", EGameState.TeamModeSelectionDuel, c =>
		{
			c.ChangeLevelMode = true;
			c.LevelMode = LevelMode.Online;
			c.ChangeOnlineMatchmaking = true;
		});
		StateButton(onlineMode, "Menu/CommunityEvent", EGameState.CommunityEventEnter);
		Element<BackButton>(onlineMode, "Menu/Back");

		QuickPlay quickPlay = Child(canvas, "QuickPlay").AddComponent<QuickPlay>();
		Transform panel = Panel(quickPlay.transform, "Panel", EGameState.QuickPlay).transform;
		quickPlay.DuelButton = Button(panel, "Menu/Duel", quickPlay.ToggleDuelButton);
		quickPlay.FreeForAllButton = Button(panel, "Menu/FreeForAll", quickPlay.ToggleFreeForAllButton);
		quickPlay.SearchButton = Button(panel, "Menu/Search", quickPlay.ToggleSearching);
		// A Localize component is added to the search button's own label.
		quickPlay.SearchButtonLabel = quickPlay.SearchButton.Label.gameObject.AddComponent<I2.Loc.Localize>();
		quickPlay.SearchDescription = Child(panel, "SearchDescription").AddComponent<I2.Loc.Localize>();
		quickPlay.BackButton = Element<BackButton>(panel, "Menu/Back").gameObject;
		quickPlay.SinglePlayerButton = Child(panel, "SinglePlayer");

		QuantumMultiplayer lobby = Child(root, "QuantumMultiplayer").AddComponent<QuantumMultiplayer>();
		lobby.LevelReferences = Child(lobby.transform, "Level", false).AddComponent<LevelReferences>();
		lobby.Roots = new[] { Child(canvas, "OnlineLobby") };
	}
}
