/*
 * Checks that the game still runs when Steam never comes up. The constructor clears the Steam
 * wrappers' static init flags through SteamOn.NewProcess and boots the game without setting
 * SteamAPI.StandInLoggedIn. The test then drives the menus with key presses and frame steps, and
 * expects the private lobby, experience text, achievements and community-event room creation to
 * stay local, with no exceptions.
 */
using System;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Retimed.Tests
{
	[Collection("Engine")]
	public class SteamAbsentTests : IDisposable
	{
		public SteamAbsentTests()
		{
			// The wrappers' init flags are static, so they are cleared before boot; otherwise an
			// initialisation from an earlier test in the Engine collection would carry into this
			// one.
			SteamOn.NewProcess();
			GameRun.Boot();
		}

		public void Dispose() => GameRun.Reset();

		[Fact]
		public void WithoutSteamTheOnlineMenuKeepsALocalLobbyAndNoSteamLobbyOrStatsAppear()
		{
			GameRun.Press(KeyCode.Return);
			GameRun.Frames(15);
			// Two DownArrow presses and then Return choose the menu entry that the next assert
			// expects to open the private lobby.
			GameRun.Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
			GameRun.Frames(5);
			Assert.Equal(EGameState.PrivateLobby, Game.Current.State);
			Assert.False(SteamManager.Initialized);

			PrivateLobby lobby = Game.Current.References.PrivateLobby;
			// With Steam off, the first slot is expected to get an empty name, no avatar and no
			// joined lobby, yet its continue button must stay active.
			GameRun.Press(KeyCode.Return, KeyCode.Q);
			GameRun.Frames(2);
			Assert.Equal("", lobby.Players[0].Name);
			Assert.Null(lobby.Players[0].Avatar);
			Assert.False(lobby.IsInLobby());
			Assert.False(GameRun.Find<PrivateLobbyState>().ContinueButtons[0].Inactive);
			Assert.Equal("", Game.Current.References.Experience.LevelText.text);

			// GetAchievement returning false shows that the SetAchievement call did not reach
			// Steam.
			SteamStatsWrapper.SetAchievement("WIN_ROOCKY");
			Assert.False(SteamUserStats.GetAchievement("WIN_ROOCKY", out bool achieved));

			// Creating a community-event room named MEETUP must leave the game state unchanged and
			// join no lobby, without any engine exception.
			Game.ChangeMainGameState(EGameState.CommunityEventEnter);
			CommunityEventEnter enter = GameRun.Find<CommunityEventEnter>();
			enter.RoomName.text = "MEETUP";
			enter.CreateRoom();
			GameRun.Frames(5);
			Assert.Equal(EGameState.CommunityEventEnter, Game.Current.State);
			Assert.False(Game.Current.References.CommunityEvent.IsInLobby());
			Assert.Equal(0, Engine.ExceptionCount);
		}
	}
}
