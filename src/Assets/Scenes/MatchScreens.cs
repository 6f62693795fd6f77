/*
 * Builds the match-side objects. It registers room, lobby and community-event components on
 * MainSceneReferences and adds an experience display with level and change texts. It also creates
 * a character-selection setup whose shared part holds five rooms used by three screens, one per
 * team mode. FillAssets supplies prefabs for pipes, rooms and the platform, and fills only the
 * missing skin rooms, subskin bodies, color pipes and ready banners.
 */
using Quantum.Retimed.Assets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

public static class MatchScreens
{
	public const int ROOM_COUNT = 5;
	public const string CHARACTER_SELECTION_MAP = "Map_CharacterSelection";

	public static void Build(Transform root, Transform canvas)
	{
		// Requires MainSceneReferences to be on root already; MainScene adds it before calling
		// Build.
		MainSceneReferences references = root.GetComponent<MainSceneReferences>();
		references.QuantumRoom = Child(root, "QuantumRoom").AddComponent<QuantumRoom>();
		references.PrivateLobby = Child(root, "PrivateLobby").AddComponent<PrivateLobby>();
		references.CommunityEvent = Child(root, "CommunityEvent").AddComponent<CommunityEvent>();
		references.Experience = Child(canvas, "Experience").AddComponent<Experience>();
		references.Experience.LevelText = Child(references.Experience.transform, "Level").AddComponent<TextMeshProUGUI>();
		references.Experience.ChangeText = Child(references.Experience.transform, "Change").AddComponent<TextMeshProUGUI>();

		// This one shared instance, with its five rooms and level references, serves all three
		// screens below.
		CharacterSelectionShared shared = Child(root, "CharacterSelectionShared", false).AddComponent<CharacterSelectionShared>();
		shared.InfoBanner = Child(shared.transform, "InfoBanner");
		shared.BannerText = shared.InfoBanner.AddComponent<I2.Loc.Localize>();
		shared.CountdownRoot = Child(shared.transform, "Countdown");
		shared.CountdownText = shared.CountdownRoot.AddComponent<TextMeshProUGUI>();
		shared.GateClosedAmbient = Child(shared.transform, "GateClosedAmbient").AddComponent<AudioSource>();
		shared.GateOpenAmbient = Child(shared.transform, "GateOpenAmbient").AddComponent<AudioSource>();
		shared.AmbientVolume = 0.5f;
		shared.References = Child(shared.transform, "Level").AddComponent<LevelReferences>();
		shared.SelectionRooms = new CharacterSelectionRoom[ROOM_COUNT];
		for (int i = 0; i < ROOM_COUNT; i++)
			shared.SelectionRooms[i] = Room(shared.transform, i);

		foreach (TeamMode teamMode in new[] { TeamMode.None, TeamMode.Duel, TeamMode.Team })
		{
			// Each screen is named after its team mode, for example "CharacterSelection Duel". All
			// three point at the character-selection map Guid that LevelScenes registers.
			CharacterSelection selection = Screen<CharacterSelection>(root, "CharacterSelection " + teamMode);
			selection.TeamMode = teamMode;
			selection.Shared = shared;
			selection.Map = new Quantum.MapLink { Guid = CHARACTER_SELECTION_MAP };
		}
	}

	static CharacterSelectionRoom Room(Transform parent, int index)
	{
		CharacterSelectionRoom room = Child(parent, "Room " + index).AddComponent<CharacterSelectionRoom>();
		// Rooms are spaced 4 units apart around index 2, at x = -8, -4, 0, 4, 8, the same offsets
		// as the level spawn points.
		room.transform.localPosition = new Vector3((index - 2) * 4f, 0, 0);
		Transform t = room.transform;
		room.JoinText = Child(t, "JoinText");
		room.PlayerNameBanner = Child(t, "PlayerNameBanner");
		room.PlayerName = room.PlayerNameBanner.AddComponent<Text>();
		room.TeamSelectionRoot = Child(t, "TeamSelection");
		// Two team buttons, wrapped in one UIElementCollection.
		UIElement[] teams = new UIElement[2];
		for (int team = 0; team < teams.Length; team++)
			teams[team] = Element<UIButton>(room.TeamSelectionRoot.transform, "Team " + team);
		room.TeamSelection = new UIElementCollection(teams, EForeActiveElement.Allways);
		room.CharacterSelection = Child(t, "CharacterSelection");
		room.CharacterImage = room.CharacterSelection.AddComponent<Image>();
		// The arrays hold left then right for skins, and up then down for subskins.
		room.SkinArrows = new[] { Child(room.CharacterSelection.transform, "SkinLeft"), Child(room.CharacterSelection.transform, "SkinRight") };
		room.SubskinArrows = new[] { Child(room.CharacterSelection.transform, "SubskinUp"), Child(room.CharacterSelection.transform, "SubskinDown") };
		room.DemoLock = Child(t, "DemoLock", false);
		room.SpawnPoint = Child(t, "SpawnPoint").transform;
		room.Pipe = Child(t, "Pipe").AddComponent<Pipe>();
		room.Pipe.Particle = Child(room.Pipe.transform, "Particle").AddComponent<ParticleSystem>();
		room.InstantiatedRoomRoot = Child(t, "InstantiatedRoom").transform;
		room.Barrier = Child(t, "Barrier");
		room.ReadyRoot = Child(t, "Ready");
		room.ReadyBackground = room.ReadyRoot.AddComponent<Image>();
		room.ReadyText = Child(room.ReadyRoot.transform, "ReadyText").transform;
		return room;
	}

	public static void FillAssets(AssetsReferences assets)
	{
		assets.DefaultPipeLit = Prop("DefaultPipeLit");
		assets.DefaultPipeUnlit = Prop("DefaultPipeUnlit");
		assets.OptionsBanner = Prop("OptionsBanner");
		assets.Platform = Prop("Platform");
		assets.TeamPipes = new GameObject[2];
		for (int i = 0; i < assets.TeamPipes.Length; i++)
			assets.TeamPipes[i] = Prop("TeamPipe " + i);
		// All three room arrays use ROOM_COUNT, so they line up with the five selection rooms.
		assets.DefaultRoomLit = new GameObject[ROOM_COUNT];
		assets.DefaultRoomsUnlit = new GameObject[ROOM_COUNT];
		assets.EmptyRoom = new GameObject[ROOM_COUNT];
		for (int i = 0; i < ROOM_COUNT; i++)
		{
			assets.DefaultRoomLit[i] = Prop("RoomLit " + i);
			assets.DefaultRoomsUnlit[i] = Prop("RoomUnlit " + i);
			assets.EmptyRoom[i] = Prop("EmptyRoom " + i);
		}
		// Iterates CharacterSkins and ColorSkins, so both arrays must be assigned before this
		// runs.
		foreach (CharacterSkin skin in assets.CharacterSkins)
		{
			// Because of ??, a prefab or sprite is only created when the field is null, so values
			// assigned earlier are kept.
			skin.Room = skin.Room ?? Prop(skin.name + " Room");
			foreach (Subskin subskin in skin.Subskins)
				subskin.EntireBody = subskin.EntireBody ?? BlankSprite(subskin.name + " EntireBody");
		}
		foreach (ColorSkin color in assets.ColorSkins)
		{
			color.Pipe = color.Pipe ?? Prop(color.name + " Pipe");
			color.ReadyBanner = color.ReadyBanner ?? BlankSprite(color.name + " ReadyBanner");
		}
	}

	static GameObject Prop(string name)
	{
		// Each call passes a new factory to Engine.Prefab that builds a GameObject with the given
		// name.
		return Engine.Prefab(() => new GameObject(name));
	}
}
