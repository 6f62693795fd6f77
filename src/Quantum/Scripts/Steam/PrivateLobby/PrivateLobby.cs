/*
 * Keeps the list of up to four players for the private lobby screen and mirrors it onto a Steam
 * lobby. Local players join by input device: the first becomes the primary Steam user, and any
 * extra ones are appendix entries that the owner packs into lobby data. Remote members are added
 * and removed through the Steam callbacks registered in Init, which must run before the shared
 * stream or any callback is used. Owner commands travel as lobby chat bytes through the same
 * buffer. Each member publishes its application version for mismatch checks, and every change is
 * announced through PrivateLobbyCallback.
 */
using System.Collections.Generic;
using TalraDor.Linq;
using UnityEngine;
using Photon.Deterministic;
using Quantum.Retimed.Util;
using Steamworks;
using Steam;
using PlayerHandling;

public class PrivateLobby : MonoBehaviour, IPrivateLobby, IState
{
	/// <summary>
	/// Ordered player slots; index 0 is normally the primary local player, and JoinLocalPlayer and
	/// the UI cap the list at four entries.
	/// </summary>
	public List<JoinedPlayer> Players { get; } = new List<JoinedPlayer>(4);

	/// <summary>
	/// Time in unscaled seconds after which StateUpdate re-runs the version check; float.MaxValue
	/// means no check is pending.
	/// </summary>
	public float NextVersionDecision = 0;
	/// <summary>
	/// Set when some member has published no version yet, so the decision is postponed to the
	/// scheduled recheck.
	/// </summary>
	public bool UndecidedVersionMissmatch = false;
	public bool VersionMissmatch = false;
	/// <summary>
	/// True when another member runs a newer parseable version than this client.
	/// </summary>
	public bool OwnVersionMissmatch = false;
	public const string APPENDIX_PLAYER_KEY = "AppendixPlayers";
	public const string VERSION_KEY = "Version";

	/// <summary>
	/// Wraps _dataBuffer, so bytes written straight into the buffer (chat entries, decoded lobby
	/// data) are read back through this stream, and anything written through it is sent from the
	/// buffer.
	/// </summary>
	private BitStream _stream;
	private byte[] _dataBuffer = new byte[1024 * 4];

	private CallResult<LobbyCreated_t> _lobbyCreated;
	private CallResult<LobbyEnter_t> _lobbyEnter;
	private Callback<LobbyChatUpdate_t> _lobbyChatUpdate;
	private Callback<LobbyDataUpdate_t> _lobbyDataUpdate;
	private Callback<LobbyChatMsg_t> _lobbyChatMessage;
	private Callback<PersonaStateChange_t> _personaStateChange;
	private Callback<AvatarImageLoaded_t> _avatarImageLoaded;

	private Callback<GameLobbyJoinRequested_t> _gameLobbyJoinRequested;

	/// <summary>
	/// Id of the "searching" status message shown to non-owners; -1 means none is currently shown.
	/// </summary>
	private int _messageID = -1;

	public CSteamID CurrentLobby;

	/// <summary>
	/// Bit values matching the member state flags in LobbyChatUpdate_t.m_rgfChatMemberStateChange.
	/// </summary>
	[System.Flags]
	public enum EChatMemberStateChange
	{
		Enter = 0x0001, 
		Left = 0x0002, 
		Disconnected = 0x0004, 
		Kicked = 0x0008, 
		Banned = 0x0010,
	};

	public int LocalAppendixCount() => Players.Count(p => p.IsLocal && p.IsAppendix);

	public int LocalPlayerCount() => Players.Count(p => p.IsLocal);

	public int RemotePlayerCount() => Players.Count(p => !p.IsLocal);

	public int Priority => 50;

	/// <summary>
	/// Makes this state active only while the game is in the PrivateLobby state, whatever it was
	/// before.
	/// </summary>
	public bool IsActiveDuringState(EGameState state, bool isAllreadyActive)
	{
		return state == EGameState.PrivateLobby;
	}

	/// <summary>
	/// Notifies listeners at once and starts each lobby visit with fresh round settings.
	/// </summary>
	public void StateEnter(EGameState previousState, EGameState currentState)
	{
		PrivateLobbyCallback.InvokeOnDataChanged();
		Game.Current.PlayRoundSettings = new Quantum.Retimed.Assets.RoundSettings();
	}

	public void StateChange(EGameState previouseState, EGameState currentState){}

    public void StateExit(EGameState previouseState, EGameState currentState)
    {
    }

    /// <summary>
    /// Also true when not in a lobby, so a player alone on this machine controls who joins;
    /// RemoteLobbyOwner below requires a real lobby.
    /// </summary>
    public bool LobbyOwner()
    {
        return !CurrentLobby.IsValid() || (SteamMatchmaking.GetLobbyOwner(CurrentLobby) == SteamUser.GetSteamID());
    }


    public bool RemoteLobbyOwner()
    {
        return CurrentLobby.IsValid() && SteamMatchmaking.GetLobbyOwner(CurrentLobby) == SteamUser.GetSteamID();
    }

    /// <summary>
    /// True only in a lobby where Steam reports more than one member, i.e. someone besides this
    /// client.
    /// </summary>
    public bool HasRemotePlayers()
	{
		bool result = false;
		if(CurrentLobby.IsValid())
		{
            result = SteamMatchmaking.GetNumLobbyMembers(CurrentLobby) > 1;
		}

		return result;
	}

	public bool IsInLobby()
	{
		return CurrentLobby.IsValid();
	}

	/// <summary>
	/// Returns the lowest index from 0 to 3 not used as a placeholder by any avatar-less player;
	/// e.g. players with placeholders 0 and 1 and no avatars give 2.
	/// </summary>
	public int GetFreePlaceholderIndex()
	{
		return FastLinq.Range(0, 4).First(Players, (players, i) =>
		{
			return !players.Any(i, (index, p) => p.PlaceHolderImageIndex == index && p.Avatar == null);

        });
	}

	/// <summary>
	/// Appendix entries carry the owner's Steam ID too, so they are excluded to mark only the
	/// owner's primary entry.
	/// </summary>
	public bool IsMaster(JoinedPlayer player)
	{
		return !player.IsAppendix && CurrentLobby.IsValid() && player.SteamID == SteamMatchmaking.GetLobbyOwner(CurrentLobby).m_SteamID;
	}

	public void Init()
	{
		// The stream and callbacks must exist before any Steam callback or lobby call uses them.
		_stream = new BitStream(_dataBuffer);

		_lobbyCreated = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
		_lobbyEnter = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
		_lobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(OnLobbyChatUpdate);
		_lobbyDataUpdate = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdate);
		_lobbyChatMessage = Callback<LobbyChatMsg_t>.Create(OnLobbyChatMessage);
		_personaStateChange = Callback<PersonaStateChange_t>.Create(OnPersonaStateChange);
		_avatarImageLoaded = Callback<AvatarImageLoaded_t>.Create(OnAvatarImageLoaded);
		_gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnGameLobbyJoinRequested);
	}

	/// <summary>
	/// Fired when the user accepts a Steam invite; the join waits until the Quantum room reports a
	/// connection.
	/// </summary>
	private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t param)
	{
		Debug.Log($"OnGameLobbyJoinRequested lobby {param.m_steamIDLobby} friend {param.m_steamIDFriend}");
        Game.Current.References.QuantumRoom.EnsureConnected(() => JoinRemoteLobby(param.m_steamIDLobby.m_SteamID));
	}

	public void JoinRemoteLobby(ulong lobbyID)
	{
		Debug.Log($"JoinRemoteLobby {lobbyID}");
		// Leaving the old lobby drops its remote members but keeps local players, who carry over
		// into the new lobby.
		if(CurrentLobby.IsValid())
		{
			SteamMatchmaking.LeaveLobby(CurrentLobby);	
			Players.RemoveAll(p => !p.IsLocal);
		}

		var call = SteamMatchmaking.JoinLobby(new CSteamID(lobbyID));
		// OnLobbyEnter runs when Steam finishes the join request.
		_lobbyEnter.Set(call);
        Game.ChangeGameState(EGameState.PrivateLobby);
    }
	private bool _openInviteOverlayOnceLobbyIsCreated = false;

	public void StateUpdate(UIInput uiInput)
	{
		if(PrivateLobbyCallback.OnDataChangedNotNull())
		{
			InputHandler.RewiredPlayers.ForEach(player =>
			{		
				// A device not yet bound to a local player joins on its Join button; otherwise
				// Invite with one to three players creates a private lobby first (opening the
				// invite overlay once it exists) or, for the owner, opens the overlay directly.
				if(!Players.Any(player.id, (playerID, p) => p.IsLocal && p.DeviceID == playerID) && player.GetButtonDown((int)InputButton.Join))
				{
					JoinLocalPlayer(player.id, false);
				}else if(Players.Count > 0 && Players.Count < 4 && player.GetButtonDown((int)InputButton.Invite))
				{
					if(!IsInLobby())
					{
						_openInviteOverlayOnceLobbyIsCreated = true;
						CreateLobby();
					} 
					else if(RemoteLobbyOwner())
					{
						SteamFriends.ActivateGameOverlayInviteDialog(CurrentLobby);
					}
				}
			});
		}
		
		// Timed version recheck: if members are still missing version data when it fires, the
		// mismatch is treated as final instead of waiting again.
		if(Time.unscaledTime > NextVersionDecision)
		{
			TestAllPlayersHavingTheSameVersion();
			if(UndecidedVersionMissmatch)
			{
				NextVersionDecision = float.MaxValue;
				UndecidedVersionMissmatch = false;
				VersionMissmatch = true;				
			}

			PrivateLobbyCallback.InvokeOnDataChanged();
		}
	}

	private void OnLobbyJoinRequested(ulong lobbyID)
	{
		Debug.Log($"OnLobbyJoinRequested  lobby id {lobbyID}");
	}

	/// <summary>
	/// Runs only for lobbies created here, so this client is the owner: it publishes its appendix
	/// players and its own version, and opens the invite dialog if Invite asked for the lobby.
	/// </summary>
	private void OnLobbyCreated(LobbyCreated_t created, bool success)
	{
		if (created.m_eResult == EResult.k_EResultOK)
		{		
			Debug.Log($"OnLobbyCreated  result {created.m_eResult} lobbyId: {created.m_ulSteamIDLobby}");

			// Copies a Steam join link for the new lobby to the system clipboard.
			GUIUtility.systemCopyBuffer = $"steam://joinlobby/{SteamUtils.GetAppID()}/{created.m_ulSteamIDLobby}/{SteamUser.GetSteamID()}";
			
			CurrentLobby.m_SteamID = created.m_ulSteamIDLobby;
			UpdateLobbyAppendixlPlayers();
			if(_openInviteOverlayOnceLobbyIsCreated)
			{
				Debug.Log("OpenOverlay");
				SteamFriends.ActivateGameOverlayInviteDialog(CurrentLobby);
			}

            SteamMatchmaking.SetLobbyMemberData(CurrentLobby, VERSION_KEY, Application.version);
        }
		else
		{
			Debug.LogWarning($"Lobby Creation failed {created.m_eResult}");
		}
	}

	/// <summary>
	/// failure is the Steam I/O failure flag; both it and the room response must indicate success
	/// before lobby state is taken over.
	/// </summary>
	private void OnLobbyEnter(LobbyEnter_t enter, bool failure)
	{
		bool success = enter.m_EChatRoomEnterResponse == (uint) EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
		Debug.Log($"OnLobbyJoined  success {success}");
		if(success && !failure)
		{
			CurrentLobby.m_SteamID = enter.m_ulSteamIDLobby;
			// Joining from an empty screen adds the last-used device as primary player; force
			// skips the owner check, which would fail now that CurrentLobby is set.
			if(Players.Count == 0)
			{
				var uiInput = Game.Current.UIInput;
				JoinLocalPlayer(uiInput.LastPlayerDeviceID, true);
			}

			SteamMatchmaking.SetLobbyMemberData(CurrentLobby, VERSION_KEY, Application.version);

			// The owner publishes its appendix players, while a guest drops its own appendix
			// entries, which are not kept in the owner's lobby.
			if (RemoteLobbyOwner())
			{					
				UpdateLobbyAppendixlPlayers();
			}
			else
			{
				Players.RemoveAll(p => p.IsAppendix);
				PrivateLobbyCallback.InvokeOnDataChanged();
			}

			CSteamID mySteamID = SteamUser.GetSteamID();
			int numMembers = SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);
			// Adds every member except this client, so a guest sees the owner and anyone already
			// present.
			for(int i = 0; i < numMembers; i++)
			{
				CSteamID memberID = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
				if(memberID != mySteamID)
				{
					AddRemotePlayer(memberID.m_SteamID);
				}
			}
		}

		PrivateLobbyCallback.InvokeOnDataChanged();
	}

	/// <summary>
	/// Missing version data with no real conflict postpones the decision by 2 seconds; any other
	/// outcome sets the flags and stops the timer.
	/// </summary>
	private void TestAllPlayersHavingTheSameVersion()
	{
		CheckVersion(out bool incompatible, out bool ownNeedsUpdating, out bool undecided);
		if(undecided && !incompatible)
		{
			UndecidedVersionMissmatch = true;
			NextVersionDecision = Time.unscaledTime + 2f;
		}
		else
		{
			VersionMissmatch = incompatible;
			OwnVersionMissmatch = ownNeedsUpdating;
			UndecidedVersionMissmatch = false;
			NextVersionDecision = float.MaxValue;
		}
	}

	/// <summary>
	/// Compares each member's published version with Application.version, including this client's
	/// own entry. An empty value counts as undecided; any other difference is incompatible, and
	/// when both strings parse, ownNeedsUpdating is set if this client is older, e.g. own 1.2.0
	/// against 1.3.0.
	/// </summary>
	private void CheckVersion(out bool incompatible, out bool ownNeedsUpdating, out bool undecided)
	{
		incompatible = false;
		ownNeedsUpdating = false;
		undecided = false;

        if (IsInLobby()) 
		{
			int numMembers = SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);
			for(int i = 0; i < numMembers; i++)
			{
				CSteamID memberID = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
				var version = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, memberID, VERSION_KEY);
				if(version != Application.version)
				{
					if(version == "")
					{
						undecided = true;
					} 
					else
					{
						incompatible = true;
						if(System.Version.TryParse(Application.version, out System.Version ownVersion) && System.Version.TryParse(version, out System.Version otherVersion))
						{
							ownNeedsUpdating |= (ownVersion.CompareTo(otherVersion) < 0);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps Players in step with members entering or leaving this lobby and re-checks versions
	/// after each change.
	/// </summary>
	private void OnLobbyChatUpdate(LobbyChatUpdate_t chatUpdate)
	{
		if (chatUpdate.m_ulSteamIDLobby != CurrentLobby.m_SteamID)
			return;

		// Only the single-flag values listed below are acted on; other values just notify
		// listeners.
		var state = (EChatMemberStateChange) chatUpdate.m_rgfChatMemberStateChange;

		Debug.Log($"OnLobbyStateChanged  state:{state} actor:{chatUpdate.m_ulSteamIDMakingChange} target:{chatUpdate.m_ulSteamIDUserChanged}");
		switch (state)
		{
			case EChatMemberStateChange.Disconnected:
			case EChatMemberStateChange.Kicked:
			case EChatMemberStateChange.Left:

				Players.RemoveAll(p => p.SteamID == chatUpdate.m_ulSteamIDUserChanged);
				TestAllPlayersHavingTheSameVersion();

				break;
			case EChatMemberStateChange.Enter:
				AddRemotePlayer(chatUpdate.m_ulSteamIDUserChanged);
				TestAllPlayersHavingTheSameVersion();
				break;
		}

		PrivateLobbyCallback.InvokeOnDataChanged();
	}


	/// <summary>
	/// Re-reads the appendix entries on every lobby data change, then, on the owner, drops any
	/// appendix entries marked remote and publishes its own list again.
	/// </summary>
	private void OnLobbyDataUpdate(LobbyDataUpdate_t lobbyUpdate)
	{
        if (lobbyUpdate.m_ulSteamIDLobby != CurrentLobby.m_SteamID)
        { 
            return;
        }

		Debug.Log($"OnLobbyDataUpdated");
		Debug_PrintLobbyData();
		ReadLobbyAppendixPlayers();
	
		if (RemoteLobbyOwner())
		{
			if (Players.Exists(p => !p.IsLocal && p.IsAppendix))
			{
				Players.RemoveAll(p => !p.IsLocal && p.IsAppendix);
				UpdateLobbyAppendixlPlayers();
			}
		}

		TestAllPlayersHavingTheSameVersion();
		PrivateLobbyCallback.InvokeOnDataChanged();
	}

	private void OnLobbyChatMessage(LobbyChatMsg_t chat)
	{
		if (chat.m_ulSteamIDLobby != CurrentLobby.m_SteamID)
		{
			Debug.LogWarning($"Received chat message for lobby {chat.m_ulSteamIDLobby} expected {CurrentLobby}");
			return;
		}

		// Copies the message bytes into _dataBuffer, where _stream reads them starting from the
		// first byte, which holds the message type.
		int dataLength = SteamMatchmaking.GetLobbyChatEntry(CurrentLobby, (int) chat.m_iChatID, out CSteamID sender, _dataBuffer, _dataBuffer.Length, out EChatEntryType type);
	
		Debug.Log($"OnChatMessageReceived  senderID:{chat.m_ulSteamIDUser} dataLength:{dataLength}");
		
		_stream.Position = 0;
		_stream.Reading = true;
		
		switch ((MessageType) _stream.ReadByte())
		{
			case MessageType.Kick:
				var address = _stream.ReadULong();
				// Acts only when the lobby owner sent the kick and it names this client's Steam
				// ID.
				if (sender == SteamMatchmaking.GetLobbyOwner(CurrentLobby) && address == SteamUser.GetSteamID().m_SteamID)
				{
					LeaveRemoteLobby();
				}
				break;
			case MessageType.StartCharacterSelection:
				// Accepted only from the owner, and ignored by the owner itself.
				if(sender == SteamMatchmaking.GetLobbyOwner(CurrentLobby) && !RemoteLobbyOwner())
				{
					if(Game.Current.MainState.State != EGameState.PrivateLobby)
					{
						Game.Current.NavigateBack(Game.Current.MainState, EGameState.PrivateLobby);
					}

					// Reads the region byte, the Quantum region string and then the round
					// settings, so the order must match what the sender wrote.
					CloudRegionCode cloudRegionCode = (CloudRegionCode)_stream.ReadByte();
					var quantumRegion = _stream.ReadString();

                    Game.Current.PlayRoundSettings.Serialize(_stream);

                    Game.Current.References.QuantumRoom.JoinPrivateLobbyInCharacterSelection(cloudRegionCode, quantumRegion, false);
                }
				break;

			case MessageType.GameplaySelectionUpdate:
				if(sender == SteamMatchmaking.GetLobbyOwner(CurrentLobby) && !RemoteLobbyOwner())
				{
					GameplaySelection selection = new GameplaySelection();
					selection.Serialize(_stream);
					PrivateLobbyCallback.InvokeOnGameplaySelectionUpdate(selection);
					// Shows one searching message while a search runs and hides it when the search
					// state returns to None.
					if(selection.Search != GameplaySelection.SearchState.None)
					{
						if(_messageID == -1)
						{
							_messageID = Game.Current.References.NetworkMessages.ShowStatusMessage("Menu/Searching", "...", true);
						}
					}
					else
					{
						if(_messageID != -1)
						{
							Game.Current.References.NetworkMessages.HideStatusMessage(_messageID);
							_messageID = -1;
						}						
					}
				}
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Creates an entry for a Steam member; its avatar may still be loading, in which case a
	/// placeholder index is used until OnAvatarImageLoaded fires.
	/// </summary>
	public void AddRemotePlayer(ulong id)
	{
		JoinedPlayer joinedPlayer = new JoinedPlayer();
		joinedPlayer.IsLocal = false;
		joinedPlayer.IsAppendix = false;
		joinedPlayer.SteamID = id;
		joinedPlayer.UserID = id.ToString();
		joinedPlayer.Name = SteamFriends.GetFriendPersonaName(new CSteamID(id));
        SetPlayerAvatarImage(joinedPlayer);
		Players.Add(joinedPlayer);
		PrivateLobbyCallback.InvokeOnDataChanged();
	}
	private void OnPersonaStateChange(PersonaStateChange_t param)
	{
		// Only name changes are handled, and only for players already in the list.
		if((param.m_nChangeFlags & EPersonaChange.k_EPersonaChangeName) != 0)
		{
			if(Players.First(param.m_ulSteamID, (id, p) => p.SteamID == id, out JoinedPlayer player))
			{
				var oldName = player.Name;
				player.Name = SteamFriends.GetFriendPersonaName(new CSteamID(player.SteamID));
				Debug.Log("Update persona name from " + oldName + " to " + player.Name);
			}
		}
	}

	private void OnAvatarImageLoaded(AvatarImageLoaded_t param)
	{
		if(Players.First(param.m_steamID.m_SteamID, (id, p) => p.SteamID == id, out JoinedPlayer player))
		{
			SetPlayerAvatarImage(player);
			PrivateLobbyCallback.InvokeOnDataChanged();
		}
	}

	/// <summary>
	/// Falls back to a free placeholder index when Steam has no avatar image yet.
	/// </summary>
	public void SetPlayerAvatarImage(JoinedPlayer player)
	{
        SteamWrapper.GetPlayerAvatarImage(ref player.Avatar, new CSteamID(player.SteamID), AvatarSize.Large);

		if(player.Avatar == null)
		{
			player.PlaceHolderImageIndex = GetFreePlaceholderIndex();
		}
    }

	public void JoinLocalPlayer(int deviceID, bool force)
	{		
		// Needs ownership (or no lobby) unless forced, a free slot, and a device not already
		// joined; the first local player becomes primary and later ones become appendix players
		// sharing this user's Steam ID and persona name.
		if((LobbyOwner() || force) && Players.Count < 4)
		{
			if (!Players.Select().Any(deviceID, (device, p) => p.IsLocal && p.DeviceID == device))
			{	
				JoinedPlayer joinedPlayer = new JoinedPlayer();
				joinedPlayer.IsLocal = true;
				joinedPlayer.IsAppendix = Players.Count > 0;
				joinedPlayer.DeviceID = deviceID;
				joinedPlayer.SteamID = SteamUser.GetSteamID().m_SteamID;
				joinedPlayer.UserID = joinedPlayer.SteamID.ToString();
				joinedPlayer.Name = SteamFriends.GetPersonaName();

				if (joinedPlayer.IsAppendix == false)
				{
                    SetPlayerAvatarImage(joinedPlayer);
                }
				else
				{
					joinedPlayer.PlaceHolderImageIndex = GetFreePlaceholderIndex();
				}

				Players.Add(joinedPlayer);

				// Outside a lobby there is no lobby data to update; the owner's list is published
				// once the lobby is created.
				if (IsInLobby())
				{
					UpdateLobbyAppendixlPlayers();
				}

				PrivateLobbyCallback.InvokeOnDataChanged();

				Debug.Log($"Join local player device {joinedPlayer.DeviceID} appendix {joinedPlayer.IsAppendix}");
			}
		}
	}

	/// <summary>
	/// Removing the primary local player while others are in the lobby leaves the lobby. Otherwise
	/// a local removal promotes the first local appendix to primary and hands it the avatar. A
	/// remote player is only sent a Kick message by the owner; their entry disappears when Steam
	/// reports them leaving.
	/// </summary>
	public void RemovePlayer(int index)
	{
		if(index >= 0 && index < Players.Count)
		{
			var player = Players[index];

			if(player.IsLocal)
			{
				if(HasRemotePlayers() && player.IsAppendix == false)
				{
					LeaveRemoteLobby();

				} else if (Players.Count > 0)
				{				
					if(player.IsAppendix == false)
					{
						if(Players.First(p => p.IsLocal && p.IsAppendix, out JoinedPlayer appendix))
						{
							appendix.IsAppendix = false;
							appendix.Avatar = player.Avatar;
						}
					}
					Players.RemoveAt(index);

					UpdateLobbyAppendixlPlayers();
					PrivateLobbyCallback.InvokeOnDataChanged();
				}
			}
			else if (RemoteLobbyOwner())
			{
				_stream.Position = 0;
				_stream.Writing = true;
				_stream.WriteByte((byte) MessageType.Kick);
				_stream.WriteULong(player.SteamID);
				// Position counts bits, so dividing by 8 and rounding up gives the byte length;
				// e.g. 70 bits are sent as 9 bytes.
				SteamMatchmaking.SendLobbyChatMsg(CurrentLobby, _dataBuffer, Mathf.CeilToInt(_stream.Position / 8f));
			}
		}
	}

	/// <summary>
	/// Leaves the Steam lobby but keeps local players, so play continues offline.
	/// </summary>
	public void LeaveRemoteLobby()
	{
		if (CurrentLobby.IsValid())
		{
			Debug.Log("Leave lobby");
			SteamMatchmaking.LeaveLobby(CurrentLobby);
			CurrentLobby = CSteamID.Nil;
			VersionMissmatch = false;
			OwnVersionMissmatch = false;
			Players.RemoveAll(p => !p.IsLocal);
			PrivateLobbyCallback.InvokeOnDataChanged();
		}
	}

	/// <summary>
	/// Unlike LeaveRemoteLobby, also drops all local players and resets state even when no lobby is
	/// set.
	/// </summary>
	public void LeaveAndClearLobby()
	{
		Debug.Log("LeaveAndClear lobby");
		if (CurrentLobby.IsValid())
		{
			SteamMatchmaking.LeaveLobby(CurrentLobby);
		}
		CurrentLobby = CSteamID.Nil;
		VersionMissmatch = false;
		OwnVersionMissmatch = false;
		Players.Clear();
		PrivateLobbyCallback.InvokeOnDataChanged();
	}

	private void CreateLobby()
	{
		// Creates a private Steam lobby with four member slots; OnLobbyCreated receives the
		// result.
		var call = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivate, 4);
		_lobbyCreated.Set(call);
	}

	/// <summary>
	/// Writes a 0 placeholder for the count, serializes each local appendix player, then rewinds to
	/// patch in the real count. The byte length is taken before rewinding so it covers all players.
	/// Each appendix uses a member slot: one appendix player limits the lobby to 3 Steam members,
	/// keeping the total at four players.
	/// </summary>
	public void UpdateLobbyAppendixlPlayers()
	{
		if (RemoteLobbyOwner())
		{
			_stream.Writing = true;
			_stream.Position = 0;
			_stream.WriteInt(0);
			int count = 0;
			for(int i = 0; i < Players.Count; i++)
			{
				var player = Players[i];
				if(player.IsLocal && player.IsAppendix)
				{				
					player.Serialize(_stream);
					count++;
				}
			}

			var length = Mathf.CeilToInt(_stream.Position / 8f);
			_stream.Position = 0;
			_stream.WriteInt(count);
			var value = _dataBuffer.ToString(length);
			SteamMatchmaking.SetLobbyData(CurrentLobby, APPENDIX_PLAYER_KEY, value);
			SteamMatchmaking.SetLobbyMemberLimit(CurrentLobby, 4 - count);
		}
	}

	/// <summary>
	/// Replaces all appendix entries with those stored in lobby data; entries count as local only
	/// on the owner, whose own players they are. Counts outside 0–4 are ignored and the current
	/// list is kept.
	/// </summary>
	public void ReadLobbyAppendixPlayers()
	{
		var appendixPlayer = SteamMatchmaking.GetLobbyData(CurrentLobby, APPENDIX_PLAYER_KEY);
		if(string.IsNullOrEmpty(appendixPlayer) == false)
		{
			appendixPlayer.ToByteArray(_dataBuffer);
			_stream.Position = 0;
			_stream.Reading = true;
			int count = _stream.ReadInt();
			if(count < 0 || count > 4)
			{
				Debug.LogWarning($"Ignoring lobby appendix data with player count {count}");
				return;
			}

			Players.RemoveAll(p => p.IsAppendix);
			for(int i = 0; i < count; i++)
			{
				var player = new JoinedPlayer() { IsAppendix = true, IsLocal = RemoteLobbyOwner() };
				player.Serialize(_stream);
				Players.Add(player);
			}
		}
	}

	/// <summary>
	/// Logs every lobby data key and value for debugging.
	/// </summary>
	private void Debug_PrintLobbyData()
	{
		int count = SteamMatchmaking.GetLobbyDataCount(CurrentLobby);
		for(int i = 0; i < count; i++)
		{
			if(SteamMatchmaking.GetLobbyDataByIndex(CurrentLobby, i, out string key, 255, out string value, 8192))
			{
				Debug.Log("key " + key + " value " + value);
			}
			else
			{
				Debug.LogError("Couldn't get key value pair");
			}
		}

		if(count == 0)
		{
			Debug.Log("Ther is no lobby data");
		}
	}

	/// <summary>
	/// Logs each lobby member's Steam ID for debugging.
	/// </summary>
	private void Debug_PrintLobbyMembers()
	{
		int members = SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);
		Debug.Log($"MemberCount {members}");
		for(int i = 0; i < members; i++)
		{
			Debug.Log($"Lobby member {i} {SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i)}");
		}
	}
}
