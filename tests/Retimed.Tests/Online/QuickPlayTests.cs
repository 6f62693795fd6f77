/*
 * Checks quick-play matchmaking over the Photon connection. The constructor boots and goes from
 * the start screen into the private lobby, which must already be connected. It then joins one
 * local player on device 4 and switches to online mode selection, so each test starts in that menu
 * with a single local player. Dispose resets the game after each test. The tests cover searching
 * and aborting, a single device never setting the match start flag, losing the connection, and the
 * online lobby reacting to the room's start property.
 */
using System;
using Quantum.Retimed.Assets;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class QuickPlayTests : IDisposable
	{
		QuantumRoom _room;

		public QuickPlayTests()
		{
			GameRun.Boot();
			// This room object is taken once after boot, and every test reads its search state and
			// network action from it.
			_room = Game.Current.References.QuantumRoom;
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(15);
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(5);
			Assert.Equal(EGameState.PrivateLobby, Game.Current.State);
			Assert.True(PhotonNetwork.connected);
			Game.Current.References.PrivateLobby.JoinLocalPlayer(4, false);
			Assert.Single(Game.Current.References.PrivateLobby.Players);
			Game.ChangeMainGameState(EGameState.OnlineModeSelection);
			GameRun.Frames(15);
		}

		public void Dispose() => GameRun.Reset();

		[Fact]
		public void SearchCreatesAMatchRoomAndAbortLeavesIt()
		{
			UserSettings.MatchType = EMatchType.Duel | EMatchType.FreeForAll;
			GameRun.Press(KeyCode.Return);
			Assert.Equal(EGameState.QuickPlay, Game.Current.State);
			QuickPlay quickPlay = GameRun.Find<QuickPlay>();
			// ToggleSearching both starts and stops the search. The second call leaves the Photon
			// room and returns the network action to Idle, while the game state stays QuickPlay.
			quickPlay.ToggleSearching();
			Assert.True(_room.IsRoomSearching());
			GameRun.Frames(10);
			Assert.True(PhotonNetwork.inRoom);
			Assert.Equal("Menu/Searching", Game.Current.References.NetworkMessages.Text.Term);

			quickPlay.ToggleSearching();
			GameRun.Frames(10);
			Assert.False(_room.IsRoomSearching());
			Assert.Equal(ENetworkAction.Idle, _room.NetworkAction);
			Assert.False(PhotonNetwork.inRoom);
			Assert.Equal(EGameState.QuickPlay, Game.Current.State);
		}

		[Fact]
		public void ALoneDeviceInTheRoomNeverStartsTheMatch()
		{
			UserSettings.MatchType = EMatchType.Duel;
			Game.ChangeMainGameState(EGameState.QuickPlay);
			_room.TryToggleRoomSearch(UserSettings.MatchType);
			GameRun.Frames(30);
			// CheckForStart is called by hand after 30 frames. With only this device in the room,
			// the start key is never written.
			SearchRoom.CheckForStart();
			Assert.False(PhotonNetwork.room.CustomProperties.ContainsKey(QuantumRoom.MATCH_START_KEY));

			// Writing the match type and the start key into the room properties directly moves
			// this client to character selection within one frame, with best-of rounds.
			PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { QuantumRoom.MATCH_TYPE_SQL_KEY, (byte)EMatchType.Duel }, { QuantumRoom.MATCH_START_KEY, true } });
			GameRun.Frames(1);
			Assert.Equal(EGameState.CharacterSelection, Game.Current.State);
			Assert.Equal(RoundMode.BestOf, Game.Current.PlayRoundSettings.RoundMode);
			// GetValidMatchType maps a player count to a mode: 2 gives Duel and 4 gives
			// FreeForAll. FreeForAll's minimum of 3 players is checked next.
			Assert.Equal(EMatchType.Duel, QuantumRoomHelper.GetValidMatchType(2));
			Assert.Equal(EMatchType.FreeForAll, QuantumRoomHelper.GetValidMatchType(4));
			Assert.Equal(3, EMatchType.FreeForAll.MinPlayerCount());
		}

		[Fact]
		public void LosingTheConnectionInTheOnlineMenuReturnsToTheMainMenuWithAMessage()
		{
			// Three frames after the disconnect, the game is back in the main menu with the
			// disconnect message canvas active.
			PhotonNetwork.Disconnect();
			GameRun.Frames(3);
			Assert.Equal(EGameState.MainMenu, Game.Current.State);
			Assert.Equal("Menu/Disconnected", Game.Current.References.NetworkMessages.Text.Term);
			Assert.True(Game.Current.References.NetworkMessages.Canvas.activeSelf);
		}
	
		[Fact]
		public void TheOnlineLobbyStartsANetworkedWorldOnceTheRoomSaysStart()
		{
			// The room is created by hand in the default lobby, so this test does not go through a
			// search.
			PhotonNetwork.CreateRoom(Guid.NewGuid().ToString(), new RoomOptions(), QuantumRoom.DefaultLobby);
			Game.ChangeMainGameState(EGameState.OnlineLobby);
			GameRun.Frames(3);
			QuantumMultiplayer lobby = GameRun.Find<QuantumMultiplayer>();
			Assert.True(lobby.Roots[0].activeSelf);

			// Setting START_GAME hides the first lobby root within three frames. Leaving for mode
			// selection and re-entering the lobby state must not show it again.
			PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { QuantumRoom.START_GAME, true } });
			GameRun.Frames(3);
			Assert.False(lobby.Roots[0].activeSelf);

			Game.ChangeMainGameState(EGameState.OnlineModeSelection);
			GameRun.Frames(3);
			Game.ChangeMainGameState(EGameState.OnlineLobby);
			GameRun.Frames(3);
			Assert.False(lobby.Roots[0].activeSelf);
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
