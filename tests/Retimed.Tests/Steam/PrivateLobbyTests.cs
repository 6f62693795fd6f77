/*
 * Covers the host's side of a private Steam lobby and joining from a command-line invite. The
 * first test connects, opens the lobby and adds a local player. Friend then joins with differing
 * versions and is kicked through the player button, and the host starts character selection. At
 * each step it reads the last lobby chat message to check what was sent. The second test sets
 * QuantumRoom.InvitedLobby, starts a new process and boots again. It then shows that a later
 * invite from OtherFriend replaces the joined lobby.
 */
using System.Linq;
using Photon.Deterministic;
using Quantum.Retimed.Assets;
using Steam;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class PrivateLobbyTests : SteamOn
	{
		[Fact]
		public void TheHostInvitesAddsALocalPlayerChecksVersionsKicksAndStartsCharacterSelectionForTheLobby()
		{
			PrivateLobby lobby = Game.Current.References.PrivateLobby;
			PrivateLobbyState screen = GameRun.Find<PrivateLobbyState>();
			bool overlayOpened = false;
			// OverlayActivated is captured inside the callback because it is cleared afterwards,
			// as the later assert shows.
			Callback<GameOverlayActivated_t>.Create(_ => overlayOpened |= SteamWrapper.OverlayActivated);
			Game.Current.References.QuantumRoom.EnsureConnectedAndGoToOnlineMenu();
			GameRun.Frames(20);
			Assert.Equal(EGameState.PrivateLobby, Game.Current.State);

			GameRun.Press(KeyCode.Return);
			// The local player on device 0 is added as an appendix player, and its presence is
			// also written to the lobby data.
			lobby.JoinLocalPlayer(0, false);
			GameRun.Press(KeyCode.Q);
			Assert.Equal("Player", lobby.Players[0].Name);
			Assert.Equal(184, lobby.Players[0].Avatar.width);
			Assert.True(lobby.RemoteLobbyOwner());
			Assert.True(overlayOpened);
			Assert.False(SteamWrapper.OverlayActivated);
			CSteamID id = lobby.CurrentLobby;
			Assert.True(lobby.Players[1].IsAppendix);
			Assert.NotEqual("", SteamMatchmaking.GetLobbyData(id, PrivateLobby.APPENDIX_PLAYER_KEY));

			SteamAPI.StandInAs(Friend, () =>
			{
				SteamMatchmaking.JoinLobby(id);
				// Friend reporting 2.0.0 sets both mismatch flags. Then 0.9.0 leaves only the
				// general mismatch, and this build's version clears both and enables continue.
				SteamMatchmaking.SetLobbyMemberData(id, PrivateLobby.VERSION_KEY, "2.0.0");
			});
			GameRun.Frames(2);
			JoinedPlayer friend = lobby.Players.Find(p => p.SteamID == Friend.m_SteamID);
			Assert.Equal("Friend 2", friend.Name);
			Assert.Equal(3, lobby.Players.Count);
			Assert.True(lobby.VersionMissmatch && lobby.OwnVersionMissmatch);
			Assert.True(screen.OwnVersionMissmatch.activeInHierarchy);
			Assert.True(screen.ContinueButtons[0].Inactive);

			SteamAPI.StandInAs(Friend, () => SteamMatchmaking.SetLobbyMemberData(id, PrivateLobby.VERSION_KEY, "0.9.0"));
			GameRun.Frames(2);
			Assert.False(lobby.OwnVersionMissmatch);
			Assert.True(screen.AnyVersionMissmatch.activeInHierarchy);
			SteamAPI.StandInAs(Friend, () => SteamMatchmaking.SetLobbyMemberData(id, PrivateLobby.VERSION_KEY, Application.version));
			GameRun.Frames(2);
			Assert.False(lobby.VersionMissmatch);
			Assert.False(screen.ContinueButtons[0].Inactive);
			Game.ChangeMainGameState(EGameState.TeamModeSelectionDuel);
			GameRun.Frames(2);
			// With three players in the lobby, the Duel option is inactive.
			Assert.True(GameRun.Find<TeamModeSelectionDuel>().Duel.Inactive);
			Game.Current.NavigateBack();
			GameRun.Frames(2);

			// Clicking the friend's row sends a kick message: a type byte, then the Steam id. The
			// friend only drops out of Players after actually leaving the lobby.
			GameRun.Find<PrivateLobbyUI>().PlayerUIs[lobby.Players.IndexOf(friend)].Button.OnButtonClick.Invoke();
			GameRun.Frames(2);
			BitStream kick = LastMessage(id);
			Assert.Equal(MessageType.Kick, (MessageType)kick.ReadByte());
			Assert.Equal(Friend.m_SteamID, kick.ReadULong());
			SteamAPI.StandInAs(Friend, () => SteamMatchmaking.LeaveLobby(id));
			GameRun.Frames(2);
			Assert.Equal(2, lobby.Players.Count);

			// With online matchmaking on, choosing the private match sets online level mode.
			// Entering character selection then sends StartCharacterSelection with the cloud
			// region and the Photon room name.
			Game.Current.PlayRoundSettings.OnlineMatchmaking = true;
			Game.ChangeMainGameState(EGameState.OnlineModeSelection);
			GameRun.Frames(2);
			Game.Current.GetComponentsInChildren<UIButton>(true).Single(b => b.name == "Menu/PrivateMatch").OnButtonClick.Invoke();
			Assert.Equal(LevelMode.Online, Game.Current.PlayRoundSettings.LevelMode);
			Game.ChangeMainGameState(EGameState.CharacterSelection);
			GameRun.Frames(10);
			BitStream start = LastMessage(id);
			Assert.Equal(MessageType.StartCharacterSelection, (MessageType)start.ReadByte());
			Assert.Equal(PhotonNetwork.CloudRegion, (CloudRegionCode)start.ReadByte());
			Assert.Equal(PhotonNetwork.room.Name, start.ReadString());
			Assert.Equal(0, Engine.ExceptionCount);
		}

		[Fact]
		public void AnInviteOnTheCommandLineJoinsTheFriendsLobbyFromTheMainMenu()
		{
			ulong invited = 0;
			CallResult<LobbyCreated_t> created = CallResult<LobbyCreated_t>.Create((result, failed) => invited = result.m_ulSteamIDLobby);
			SteamAPI.StandInAs(Friend, () => created.Set(SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 4)));
			SteamAPI.RunCallbacks();
			// Set before NewProcess and Boot, so the new process starts with the invite already in
			// place.
			QuantumRoom.InvitedLobby = invited;
			NewProcess();
			GameRun.Boot(false);
			GameRun.Frames(30);
			Assert.Equal(EGameState.PrivateLobby, Game.Current.State);
			// The lobby is reached by way of the start screen and the main menu, as the navigation
			// stack shows.
			Assert.Equal(new[] { EGameState.StartScreen, EGameState.MainMenu }, Game.Current.MainState.NavigationStack);
			Assert.Equal(invited, Game.Current.References.PrivateLobby.CurrentLobby.m_SteamID);
			Assert.Contains(Game.Current.References.PrivateLobby.Players, p => p.SteamID == Friend.m_SteamID);

			// OtherFriend's invite is sent from the creation callback, so it arrives only once
			// that lobby exists. Accepting it moves this user out of Friend's lobby.
			CallResult<LobbyCreated_t> otherCreated = CallResult<LobbyCreated_t>.Create((result, failed) => SteamAPI.StandInAs(OtherFriend, () => SteamFriends.ActivateGameOverlayInviteDialog(new CSteamID(result.m_ulSteamIDLobby))));
			SteamAPI.StandInAs(OtherFriend, () => otherCreated.Set(SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly, 4)));
			GameRun.Frames(5);
			Assert.NotEqual(invited, Game.Current.References.PrivateLobby.CurrentLobby.m_SteamID);
			Assert.DoesNotContain(Game.Current.References.PrivateLobby.Players, p => p.SteamID == Friend.m_SteamID);
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
