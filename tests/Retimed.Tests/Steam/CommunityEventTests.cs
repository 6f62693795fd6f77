/*
 * Walks a community event through Steam lobbies from the organizer's side. The organizer types the
 * event name, fails to join a lobby that does not exist yet, and creates it. A friend finds the
 * lobby by name and joins it. The organizer selects players, starts the search and presses search
 * again. SteamOn supplies the Friend and OtherFriend ids, and calls wrapped in SteamAPI.StandInAs
 * act as those users, as the player count shown after the friend joins bears out.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class CommunityEventTests : SteamOn
	{
		/// <summary>
		/// Searches inactive buttons too, and Single throws unless exactly one button has that
		/// name.
		/// </summary>
		static UIButton Button(string label) => Game.Current.GetComponentsInChildren<UIButton>(true).Single(b => b.name == label);

		[Fact]
		public void TheOrganizerNamesAndCreatesTheEventAFriendFindsItAndTheSelectedPlayersStartTheSearch()
		{
			CommunityEvent community = Game.Current.References.CommunityEvent;
			CommunityEventEnter enter = GameRun.Find<CommunityEventEnter>();
			Game.ChangeMainGameState(EGameState.CommunityEventEnter);
			GameRun.Frames(15);
			// Set before the field is clicked, so the gamepad text input fills in this name.
			SteamUtils.StandInGamepadText = "meetup";
			UITextInput roomName = enter.GetComponentInChildren<UITextInput>();
			UnityEngine.Input.SetMousePosition(Game.Current.References.Camera.WorldToScreenPoint(roomName.transform.position));
			GameRun.Frames(2);
			GameRun.Press(KeyCode.Mouse0);
			GameRun.Frames(2);
			Assert.Equal("meetup", enter.RoomName.text);

			Button("Menu/JoinRoom").OnButtonClick.Invoke();
			GameRun.Frames(2);
			// Joining before the lobby is created finds no lobby with this name.
			Assert.Equal("Menu/NoLobbyFound", Game.Current.References.NetworkMessages.Text.Term);
			Button("Menu/CreateRoom").OnButtonClick.Invoke();
			GameRun.Frames(5);
			Assert.Equal(EGameState.CommunityEvent, Game.Current.State);
			Assert.True(community.RemoteLobbyOwner());
			CommunityEventState screen = GameRun.Find<CommunityEventState>();
			// The name is shown upper-cased, and the friend's lobby filter must match it in that
			// form.
			Assert.Equal("Menu/CommunityEvent: MEETUP", screen.LobbyName.text);

			SteamAPI.StandInAs(Friend, () =>
			{
				SteamMatchmaking.AddRequestLobbyListStringFilter(CommunityEvent.LOBBY_NAME_KEY, "MEETUP", ELobbyComparison.k_ELobbyComparisonEqual);
				SteamMatchmaking.RequestLobbyList();
				SteamMatchmaking.JoinLobby(SteamMatchmaking.GetLobbyByIndex(0));
			});
			GameRun.Frames(2);
			Assert.Equal("Players: 2", screen.PlayerCount.text);
			Assert.Equal("Friend 2", screen.UnselectedPlayerButtons[0].Name.text);
			// Search stays inactive until players are selected.
			Assert.True(screen.SearchButton.Inactive);

			screen.LobbyOwnerButton.OnClick(Game.Current.UIInput);
			screen.UnselectedPlayerButtons[0].OnClick(Game.Current.UIInput);
			GameRun.Frames(2);
			Assert.True(community.IsOwnSelected());
			Assert.Equal(Friend, community.SelectedPlayers[1]);
			Assert.Equal("Friend 2", screen.SelectedPlayersButtons[1].Name.text);
			Assert.False(screen.SearchButton.Inactive);

			screen.SearchButton.OnButtonClick.Invoke();
			GameRun.Frames(2);
			Assert.True(Game.Current.References.QuantumRoom.IsAssemblingRoom());
			Assert.Equal("Menu/Searching", Game.Current.References.NetworkMessages.Text.Term);
			GameRun.Frames(5);
			string room = PhotonNetwork.room.Name;
			// Pressing search again while the room is being assembled keeps the same Photon room
			// rather than leaving it.
			screen.SearchButton.OnButtonClick.Invoke();
			GameRun.Frames(5);
			Assert.Equal(room, PhotonNetwork.room?.Name);
			Assert.True(Game.Current.References.QuantumRoom.IsAssemblingRoom());

			// GetNextPlayer follows lobby membership: once Friend leaves and OtherFriend joins,
			// the next player changes.
			Assert.Equal(Friend, community.GetNextPlayer());
			SteamAPI.StandInAs(Friend, () => SteamMatchmaking.LeaveLobby(community.CurrentLobby));
			SteamAPI.StandInAs(OtherFriend, () => SteamMatchmaking.JoinLobby(community.CurrentLobby));
			GameRun.Frames(2);
			Assert.Equal(OtherFriend, community.GetNextPlayer());
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
