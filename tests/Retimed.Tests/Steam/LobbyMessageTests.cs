/*
 * Follows a guest through a private Steam lobby. Friend creates a lobby and invites this user, who
 * lands in the private lobby. Friend then sends a gameplay selection, the start of character
 * selection and a kick, through LobbyUtil and raw lobby chat, and each message's effect is checked
 * on this side. The lobby id reaches the test through the LobbyCreated_t call result, so a frame
 * must run after creation before the id is used.
 */
using Photon.Deterministic;
using Quantum.Retimed.Assets;
using Steam;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class LobbyMessageTests : SteamOn
	{
		[Fact]
		public void AFriendInvitesAndTheJoinedGameReadsTheLobbyMessagesWrittenByLobbyUtil()
		{
			PrivateLobby lobby = Game.Current.References.PrivateLobby;
			CSteamID self = SteamUser.GetSteamID(), id = CSteamID.Nil;
			// id stays Nil until the call result fires during the next frame.
			CallResult<LobbyCreated_t> created = CallResult<LobbyCreated_t>.Create((result, failure) => id = new CSteamID(result.m_ulSteamIDLobby));
			SteamAPI.StandInAs(Friend, () => created.Set(SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivate, 4)));
			GameRun.Frames(1);
			SteamAPI.StandInAs(Friend, () =>
			{
				// Friend reports this build's version before sending the invite.
				SteamMatchmaking.SetLobbyMemberData(id, PrivateLobby.VERSION_KEY, Application.version);
				SteamFriends.ActivateGameOverlayInviteDialog(id);
			});
			GameRun.Frames(5);
			Assert.Equal(EGameState.PrivateLobby, Game.Current.State);
			Assert.Equal(id, lobby.CurrentLobby);
			Assert.True(lobby.IsMaster(lobby.Players[1]));
			PrivateLobbyState screen = GameRun.Find<PrivateLobbyState>();
			Assert.True(screen.SingleplayerButton.gameObject.activeSelf);
			// As a guest with Friend as master, the continue button is inactive.
			Assert.True(screen.ContinueButtons[0].Inactive);

			// A BOxTargetRoundWins of 3 is shown as BO5, since three wins decide a best of five.
			// With FreeForAll matchmaking, the screen shows the private match and tournament
			// terms.
			RoundSettings settings = new RoundSettings { RoundMode = RoundMode.BestOf, BOxTargetRoundWins = 3, TeamMode = TeamMode.Team };
			GameplaySelection selection = new GameplaySelection(EGameState.TeamModeSelectionFreeForAll, settings, EMatchType.FreeForAll, GameplaySelection.SearchState.Searching);
			SteamAPI.StandInAs(Friend, () => LobbyUtil.SendGameplaySelectionUpdate(id, selection));
			GameRun.Frames(2);
			Assert.True(screen.GameplayReferences.Root.activeSelf);
			Assert.Equal("Menu/PrivateMatch", screen.GameplayReferences.OnlineModeText.Term);
			Assert.Equal("Menu/Tournament", screen.GameplayReferences.RoundModeText.Term);
			Assert.Equal("Menu/BO5", screen.GameplayReferences.BOXText.Term);
			Assert.Equal("Menu/Searching", Game.Current.References.NetworkMessages.Text.Term);

			// The round settings carried by this message replace the game's PlayRoundSettings
			// within one frame.
			SteamAPI.StandInAs(Friend, () => LobbyUtil.SendStartCharacterSelectionMessage(id, CloudRegionCode.eu, "FriendsRoom", settings));
			GameRun.Frames(1);
			Assert.Equal(RoundMode.BestOf, Game.Current.PlayRoundSettings.RoundMode);
			Assert.Equal(3, Game.Current.PlayRoundSettings.BOxTargetRoundWins);
			Assert.Equal(TeamMode.Team, Game.Current.PlayRoundSettings.TeamMode);
			Assert.Equal("Menu/Joining", Game.Current.References.NetworkMessages.Text.Term);

			// A kick message is one type byte followed by the 8-byte Steam id of the kicked user,
			// 9 bytes in all.
			byte[] kick = new byte[9];
			BitStream stream = new BitStream(kick) { Writing = true };
			stream.WriteByte((byte)MessageType.Kick);
			stream.WriteULong(self.m_SteamID);
			SteamAPI.StandInAs(Friend, () => SteamMatchmaking.SendLobbyChatMsg(id, kick, kick.Length));
			GameRun.Frames(2);
			// After being kicked, this user is out of the Steam lobby and only the local player
			// remains.
			Assert.False(lobby.IsInLobby());
			Assert.Single(lobby.Players);
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
