/*
 * Runs the character selection screen for one team mode. StateEnter resets the room visuals and
 * subscribes to room user changes. It then either creates a network room first, with StateUpdate
 * polling it in JoiningRoom, or calls StartSelecting directly. StartSelecting resets the round
 * settings, subscribes to simulation events and builds a QuantumWorld, which is advanced while
 * JoiningGame. OnGameStart moves to Selecting and announces the local players. Connection events
 * then fill PlayerSelections, whose indices match Shared.SelectionRooms. StateExit removes every
 * subscription and drops the world.
 */
using System;
using System.Diagnostics;
using I2.Loc;
using MSLib;
using MSLib.Linq;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Commands;
using Quantum.Retimed.Util;
using Steam;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;

public partial class CharacterSelection : MonoBehaviour, IState
{
	/// <summary>
	/// Phases run in declared order; StateUpdate dispatches on the current one.
	/// </summary>
	public enum CharacterSelectionRoomState
	{
		JoiningRoom = 0,
		JoiningGame = 1,
		Selecting = 2
	}

	/// <summary>
	/// SetGateAmbientAndArrows sets Target's local z rotation by lerping StartValue to EndValue.
	/// </summary>
	[Serializable]
	public struct ExitArrow
	{
		public Transform Target;
		public float StartValue;
		public float EndValue;
	}

	/// <summary>
	/// The gate's Spine playback time is set directly from the gate value.
	/// </summary>
	[Serializable]
	public struct Gate
	{
		public Collider2D Collider;
		public Spine.Unity.SkeletonAnimation Animation;
	}
	
	/// <summary>
	/// Compared with the round settings' TeamMode in IsActiveDuringState, so only the instance with
	/// the matching mode runs.
	/// </summary>
	public TeamMode TeamMode;
	public CharacterSelectionRoomState State;
		
	public MapLink Map;
	public CharacterSelectionShared Shared;
	public Pipe[] PipeExits;
	public PolygonCollider2D[] OutsideTriggers;
	public PolygonCollider2D[] CommitedTriggers;		
		
	public Gate[] Gates;
	private Tween GateTween;
	public ExitArrow[] ExitArrows;
	private Tween ExitArrowTween;
		
	private AudioSource GateSound;
	
	public QuantumWorld World;
	public AmmunitionReference[] Ammunitions;
	public PlayerSelectionInfo[] PlayerSelections;
	private SelectionState _appliedState;
	/// <summary>
	/// None means no change. Any other value makes StateUpdate switch the main game state at the
	/// end of each update.
	/// </summary>
	private EGameState _nextState;
	private UIInput _tmpInput = new UIInput();
	/// <summary>
	/// Registered as a network action in StateEnter and polled by StateUpdate while JoiningRoom.
	/// </summary>
	private CreateRoom _createRoom = new CreateRoom();
	
	public int Priority => 50;

	public bool IsActiveDuringState(EGameState state, bool isAllreadyActive) => state == EGameState.CharacterSelection && Game.Current.PlayRoundSettings.TeamMode == TeamMode;

	public void Init()
	{
		var skinCount = Game.Assets.CharacterSkins.Length;

		// One selection per room; the same index addresses both arrays.
		PlayerSelections = new PlayerSelectionInfo[Shared.SelectionRooms.Length];

		for (int i = 0; i < Shared.SelectionRooms.Length; i++)
		{
			PlayerSelections[i] = new PlayerSelectionInfo();			
		}

		GateTween = Tween.CreateStopedTween(Game.Assets.AnimationsSettings.GateTween);
		ExitArrowTween = Tween.CreateStopedTween(Game.Assets.AnimationsSettings.ExitArrow);
		GateSound = Instantiate(Game.Assets.AudioSourcePrefab, transform);
	}
	
	public void StateEnter(EGameState previousState, EGameState currentState)
	{		
		Game.Current.References.CharacterSelection = this;
		Game.Current.LocalPlayers.Clear();
		
		Game.Current.References.Chat.Clear();
		
		var roundSettings = Game.Current.PlayRoundSettings;		
		
		var activeRooms = roundSettings.MaxSlots;
		
		for (int i = 0; i < Shared.SelectionRooms.Length; i++)
		{
			var room = Shared.SelectionRooms[i];
#pragma warning disable 618
			// Every room starts unlit and waiting. Rooms at or past MaxSlots get their barrier,
			// e.g. MaxSlots 2 with 4 rooms blocks rooms 2 and 3.
			SetRoomState(i, Quantum.CharacterSelectionState.WaitingForSelection);
#pragma warning restore 618
			room.Pipe.Particle.gameObject.SetActive(false);
			room.Barrier.SetActive(i >= activeRooms);
			room.PlayerNameBanner.SetActive(false);
		}

		for (int i = 0; i < PlayerSelections.Length; i++)
		{
			PlayerSelections[i].DownButton = ButtonType.None;
		}
		
		Shared.References.AmmunitionReferences = Ammunitions;
		gameObject.SetActive(true);
		Shared.InfoBanner.gameObject.SetActive(false);
		GateTween.Reset();
		ExitArrowTween.Reset();
		Shared.gameObject.SetActive(true);
		Shared.CountdownRoot.SetActive(false);
		// Closed gate: the closed ambient plays at full AmbientVolume, the open ambient is silent,
		// and the arrows sit at StartValue.
		SetGateAmbientAndArrows(0, 0);
		
		MusicSystem.FadeToLayerID(MusicSystem.GetActiveTrack(Game.Current.MenuMusic), 2);

		_nextState = EGameState.None;
		State = CharacterSelectionRoomState.JoiningRoom;

		// Removed again in StateExit. The direct call below fetches room data once right away.
		Quantum.Networking.PhotonCallbacks.RoomUsersChanged += OnRoomUsersChanged;
		
		OnRoomUsersChanged();		
		if (roundSettings.LevelMode == LevelMode.Online && !roundSettings.OnlineMatchmaking)
		{
			CommunityEvent communityEvent = Game.Current.References.CommunityEvent;
			PrivateLobby privateLobby = Game.Current.References.PrivateLobby;
			// Returning skips StartSelecting. It is called from StateUpdate once _createRoom
			// finishes successfully; on failure an event message is shown instead.
			if (privateLobby.RemoteLobbyOwner() || communityEvent.RemoteLobbyOwner())
			{
				if (Game.Current.References.QuantumRoom.RegisterNetworkAction(_createRoom, ENetworkAction.CreateRoom))
				{
					_createRoom.Start();
				}

				return;
			}
		}

		// Without a Photon room the round falls back to local Versus mode.
		if (!PhotonNetwork.inRoom)
		{
			Game.Current.PlayRoundSettings.LevelMode = LevelMode.Versus;
		}

		StartSelecting();
	}

	private void StartSelecting()
	{
		var privateLobby = Game.Current.References.PrivateLobby;
		var communityEvent = Game.Current.References.CommunityEvent;
		
		// A community event lobby takes precedence over a private lobby. The message carries
		// region, room name and round settings.
		if (communityEvent.IsInLobby())
		{
			if (communityEvent.RemoteLobbyOwner())
			{
				LobbyUtil.SendStartCharacterSelectionMessage(communityEvent.CurrentLobby, PhotonNetwork.CloudRegion,
					PhotonNetwork.room.Name, Game.Current.PlayRoundSettings);
			}
		}
		else if (privateLobby.RemoteLobbyOwner())
		{
			LobbyUtil.SendStartCharacterSelectionMessage(privateLobby.CurrentLobby, PhotonNetwork.CloudRegion,
				PhotonNetwork.room.Name, Game.Current.PlayRoundSettings);
		}

		// Resets the shared round settings for a new session: stationary camera, first story
		// level, zero rounds played, and scores and level lists cleared.
		State = CharacterSelectionRoomState.JoiningGame;
		var rs = Game.Current.PlayRoundSettings;
		rs.StationaryCam = true;
		rs.CharacterSelection = true;
		rs.LevelIndex = GameSettings.Instance.LevelSettings.FirstStoryLevel;
		rs.NumberOfRoundsPlayed = 0;
		ArrayUtil.Clear(rs.RoundScores);
		ArrayUtil.Clear(rs.BannedAndSelectedLevels);
		ArrayUtil.Clear(rs.PlayedLevels);

		Game.Current.CurrentModifier = UserSettings.Modifier;

		// Paired with the removals in StateExit; OnGameStart also unsubscribes itself the first
		// time it accepts a game.
		EventOnGameStateChange.OnRaisedFromGame += OnGameStateChange;
		QuantumWorld.OnGameStartCallback += OnGameStart;
		EventOnCharacterSelectionConnected.OnRaisedFromGame += OnCharacterSelectionConnected;		
		EventOnCharacterSelelectedFinished.OnRaisedFromGame += OnCharacterSelectionFinished;

		if (rs.RoundMode == RoundMode.Championship)
		{
			LevelSelection.GenerateRandomChampionshipLevels(rs);
		}

		// Built from the settings changed above and made the active world; StateUpdate calls
		// World.Update(1) on it while JoiningGame.
		World = new QuantumWorld(rs, Shared.References, Map, Game.Current.References.Camera);
		Game.Current.ActiveWorld = World;
	}

	private void OnGameStart(QuantumGame game)
	{
		Debug.Log("OnGame Start CharacterSelection");
		// Ignores starts of other games and any start after this screen has left JoiningGame.
		if (State != CharacterSelectionRoomState.JoiningGame || World.QuantumGame != game)
		{
			return;
		}
										
		State = CharacterSelectionRoomState.Selecting;

		QuantumWorld.OnGameStartCallback -= OnGameStart;		
		
		var roundSettings = game.Frames.Current.RuntimeConfig.RoundSettings;

		Game.Current.PlayRoundSettings.PlayedLevels = roundSettings.PlayedLevels;

		// Every slot becomes non-local with no device (-1) until connection events say otherwise.
		for (int i = 0; i < Shared.SelectionRooms.Length; i++)
		{
			PlayerSelections[i].IsLocal = false;
			PlayerSelections[i].IsSendindCharacterSelectedCommand = false;
			PlayerSelections[i].Setting = new PlayerStartSetting()
			{
				DeviceIndex = -1
			};
		}
		
		var communityEvent = Game.Current.References.CommunityEvent;
		var ownIndex = communityEvent.OwnSelectionIndex();

		
		// Outside a community lobby the command is always sent. Inside one, only a valid own index
		// below MaxSlots sends it, e.g. index 3 with 4 slots sends, index 4 does not.
		if (!communityEvent.IsInLobby() || (ownIndex != -1 && ownIndex < roundSettings.MaxSlots))
		{
			var playerIndices = World.Session.LocalPlayerIndices;
			
			// Sent as the first local player, carrying the name and all local player indices.
			game.Session.SendCommand(playerIndices[0], new CharacterSelectionConnectedCommand(PhotonNetwork.playerName, playerIndices));
			Debug.Log($"Send CharacterSelectionConnectedCommand index: {playerIndices[0]} name {PhotonNetwork.playerName}");
		}
	}

	private void OnCharacterSelectionConnected(EventOnCharacterSelectionConnected connected, IDeterministicGame game)
	{
		if (World.QuantumGame != game)
		{
			return;
		}

		int index = connected.RoomID;
		// RoomID picks the slot; values outside the room array are dropped.
		if (index < 0 || index >= Shared.SelectionRooms.Length)
		{			
			return;
		}

		var room = Shared.SelectionRooms[index];
		if (World.QuantumGame.Frames.Current.RuntimeConfig.RoundSettings.LevelMode == LevelMode.Story)
		{
			var name = connected.PlayerName.GetName();
			// Story mode shows names; empty or profane names become dots.
			if (string.IsNullOrEmpty(name) || NintendoUtil.HasWordProfanity(name))
			{
				room.PlayerName.text = ".....";
			}
			else
			{
				room.PlayerName.text = name;
			}

			room.PlayerNameBanner.SetActive(true);
		}		

		var playerIndices = World.Session.LocalPlayerIndices;
		// Local slots go to NameEntry and remote ones to WaitingForSelection, and the room is
		// redrawn to match.
		PlayerSelections[index].IsLocal = ArrayUtil.ContainsNonAlloc(playerIndices, connected.PlayerID);
		PlayerSelections[index].PlayerID = connected.PlayerID;
		PlayerSelections[index].State = PlayerSelections[index].IsLocal ? CharacterSelectionState.NameEntry : CharacterSelectionState.WaitingForSelection;
		
		SetRoomState(index, PlayerSelections[index].State);
	}
	
	
	public void StateUpdate(UIInput uiInput)
	{
		if (Game.Current.PlayRoundSettings.OnlineMatchmaking)
		{
			// In matchmaking, when at most one player is left in the room, a message is shown and
			// navigation returns to QuickPlay, skipping the rest of the update.
			if (PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount <= 1)
			{
				Game.Current.References.NetworkMessages.ShowEventMessage(
					"Menu/PlayerLeft");
				Game.Current.NavigateBack(Game.Current.MainState, 
					EGameState.QuickPlay);
				return;
			}
		}

		switch(State)
		{
			case CharacterSelectionRoomState.JoiningRoom:

				if (_createRoom.Update())
				{
					if (_createRoom.HasFinishedSuccessfully)
					{
						StartSelecting();
					}
					else
					{
						Game.Current.References.NetworkMessages.ShowEventMessage(_createRoom);
					}
				}

				break;
			case CharacterSelectionRoomState.JoiningGame:

				World.Update(1);

				break;
			case CharacterSelectionRoomState.Selecting:

				UpdateSelecting(uiInput);

				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		if(_nextState != EGameState.None)
		{
			Game.ChangeMainGameState(_nextState);
		}
	}

	/// <summary>
	/// Cross-fades the two ambients by gateValue, e.g. 0.25 with AmbientVolume 0.8 gives closed 0.6
	/// and open 0.2. It also scrubs the gate animations. tweenValue drives the arrows separately.
	/// </summary>
	private void SetGateAmbientAndArrows(float gateValue, float tweenValue)
	{
		Shared.GateClosedAmbient.volume = (1f - gateValue) * Shared.AmbientVolume;
		Shared.GateOpenAmbient.volume = gateValue * Shared.AmbientVolume;
	
		for (int j = 0; j < Gates.Length; j++)
		{
			SpineUtil.SetPlabackTime(Gates[j].Animation, gateValue);
		}

		for (int j = 0; j < ExitArrows.Length; j++)
		{
			var rotation = ExitArrows[j].Target.localEulerAngles;
			rotation.z = Mathf.Lerp(ExitArrows[j].StartValue, ExitArrows[j].EndValue, tweenValue);
			ExitArrows[j].Target.localEulerAngles = rotation;
		}
	}

	/// <summary>
	/// refreshRoom rebuilds the room through SetRoomState. Either flag then refreshes the team
	/// picker to the current TeamID, or shows the chosen skin using the frame's subskin rule. With
	/// both flags false nothing happens.
	/// </summary>
	private void RefreshRoomIfNecessary(Frame f, int index, bool refreshRoom, bool refreshSelection)
	{
		var selection = PlayerSelections[index];
		if (refreshRoom)
		{
			SetRoomState(index, selection.State);
		}

		if (!refreshRoom && !refreshSelection)
		{
			return;
		}
		var room = Shared.SelectionRooms[index];

		if (selection.State == CharacterSelectionState.TeamSelection)
		{
			room.TeamSelection.ResetSelection(selection.Setting.TeamID);
		}
		else if (selection.State == CharacterSelectionState.Selected)
		{
			var roundSetings = f.RuntimeConfig.RoundSettings;

			room.DisplaySkin(selection.Setting.BaseSkinID, selection.Setting.SubSkinID, roundSetings.AllowSubskinSelection);
		}
	}

	public void ChangeCharacterByDeviceIndex(int deviceIndex)
	{
		// Only the first local slot using this device is changed; -1 means none uses it.
		var i = PlayerSelections.FirstIndexOf(deviceIndex, (device, p) => p.IsLocal && p.Setting.DeviceIndex == device);
		if (i != -1)
		{
			ChangeCharacter(i);
		}
	}
	
	
	/// <summary>
	/// Returns the slot to NameEntry, frees its device and redraws the room. It then sends the
	/// change under the player's ID so the simulation matches.
	/// </summary>
	public void ChangeCharacter(int index)
	{
		var selection = PlayerSelections[index];
		selection.State = CharacterSelectionState.NameEntry;
		selection.Setting.DeviceIndex = -1;
#pragma warning disable 618
		SetRoomState(index, selection.State);
#pragma warning restore 618
		World.QuantumGame.SendCommand(selection.PlayerID, new CharacterSelectionChange(selection.State, selection.Setting));
	}	

	private unsafe void OnRoomUsersChanged()
	{
		Debug.Log("OnRoomUserChanged");
		var f = World?.QuantumGame?.Frames?.Verified;
		// A missing world or frame counts as Destroying. Data is fetched unless the verified state
		// is Destroying while Selecting, e.g. JoiningRoom with no world still fetches.
		if ((f == null ? SelectionState.Destroying : f.Global->CharacterSelection.State) != SelectionState.Destroying ||
		    State != CharacterSelectionRoomState.Selecting)
		{
			Game.Current.OnlineRoom.FetchRoomData();
		}
	}

	public void StateExit(EGameState previouseState, EGameState currentState)
	{
		gameObject.SetActive(false);
		
		Shared.gameObject.SetActive(false);
		
		EventOnGameStateChange.OnRaisedFromGame -= OnGameStateChange;
		QuantumWorld.OnGameStartCallback -= OnGameStart;
		EventOnCharacterSelectionConnected.OnRaisedFromGame -= OnCharacterSelectionConnected;
		EventOnCharacterSelelectedFinished.OnRaisedFromGame -= OnCharacterSelectionFinished;
		Quantum.Networking.PhotonCallbacks.RoomUsersChanged -= OnRoomUsersChanged;
		// Going to LevelSelection leaves the world undestroyed, but this screen drops its
		// reference in every case.
		if (currentState != EGameState.LevelSelection)
		{
			World?.Destroy();
		}

		World = null;
	}

	private bool IsDevicePlayerFree(Frame f, int deviceID)
	{
		var setting = f.RuntimeConfig.RoundSettings;
		// Walks the slots from MaxSlots - 1 down to 0 and returns false if any local slot already
		// holds this device.
		for (var i = setting.MaxSlots - 1; i >= 0; i--)
		{
			var selection = PlayerSelections[i];
			if (selection.IsLocal && selection.Setting.DeviceIndex == deviceID)
			{
				return false;
			}
		}

		return true;
	}
	
	/// <summary>
	/// Clears the room's instantiated children, toggles the UI roots for the state, then spawns the
	/// prefabs for that state. Ready also takes the banner sprite and text angle from the slot's
	/// ColorID. Selected in team mode uses the team's pipe instead of the default lit one.
	/// </summary>
	public void SetRoomState(int roomID, CharacterSelectionState state)
	{
		var room = Shared.SelectionRooms[roomID];
		room.ReadyRoot.SetActive(state == CharacterSelectionState.Ready);
		if (state == CharacterSelectionState.Ready)
		{
			var colorSkin = Game.Assets.ColorSkins[PlayerSelections[roomID].Setting.ColorID];
			room.ReadyBackground.sprite = colorSkin.ReadyBanner;
			room.ReadyText.eulerAngles = new Vector3(0, 0, colorSkin.ReadyBannerTextAngle);
		}

		var instantiatedRoomRoot = room.InstantiatedRoomRoot;
		
		TransformUtil.DestroyAllChildren(instantiatedRoomRoot);
		
		room.JoinText.SetActive(state == CharacterSelectionState.NameEntry);
		room.TeamSelectionRoot.SetActive(state == CharacterSelectionState.TeamSelection);
		room.CharacterSelection.SetActive(state == CharacterSelectionState.Selected);
		switch (state)
		{
			case CharacterSelectionState.NameEntry:
			case CharacterSelectionState.WaitingForSelection:
				Instantiate(Game.Assets.DefaultPipeUnlit, instantiatedRoomRoot, false);
				Instantiate(Game.Assets.DefaultRoomsUnlit[roomID], instantiatedRoomRoot, false);
				break;
			case CharacterSelectionState.TeamSelection:
			case CharacterSelectionState.Selected:
				var pipe = state == CharacterSelectionState.Selected && TeamMode == TeamMode.Team
					? Game.Assets.TeamPipes[PlayerSelections[roomID].Setting.TeamID]
					: Game.Assets.DefaultPipeLit;
				Instantiate(pipe, instantiatedRoomRoot, false);
				Instantiate(Game.Assets.DefaultRoomLit[roomID], instantiatedRoomRoot, false);
				break;
			case CharacterSelectionState.Ready:
			case CharacterSelectionState.Destroying:
				var originalRoot = room.InstantiatedRoomRoot;
				var selectedSkin = Game.Assets.CharacterSkins[PlayerSelections[roomID].Setting.BaseSkinID];
				Instantiate(Game.Assets.ColorSkins[PlayerSelections[roomID].Setting.ColorID].Pipe, instantiatedRoomRoot, false);
				Instantiate(Game.Assets.OptionsBanner, instantiatedRoomRoot, false);
				Instantiate(selectedSkin.Room, originalRoot, false);
				Instantiate(Game.Assets.EmptyRoom[roomID], instantiatedRoomRoot, false);
				Instantiate(Game.Assets.Platform, instantiatedRoomRoot, false);
				
				break;
		}
	}

	public void StateChange(EGameState previouseState, EGameState currentState)
	{
		
	}
}
