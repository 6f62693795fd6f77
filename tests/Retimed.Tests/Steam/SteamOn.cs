/*
 * Base fixture for tests that run the game with Steam available. The constructor marks the Steam
 * API as logged in, clears the wrappers' init flags, subscribes Chat to LobbyChatMsg_t callbacks
 * and only then boots the game. Dispose disconnects Photon, steps two frames, resets the game and
 * clears the login flag and gamepad text. LastMessage reads the newest recorded chat entry back as
 * a BitStream.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Photon.Deterministic;
using Steamworks;

namespace Retimed.Tests
{
	// Switches the Steam stand-in on for one test run of the game and records the lobby chat.
	public abstract class SteamOn : IDisposable
	{
		protected static readonly CSteamID Friend = new CSteamID(0x0110000100000002UL);
		protected static readonly CSteamID OtherFriend = new CSteamID(0x0110000100000003UL);
		/// <summary>
		/// Filled by the callback registered in the constructor. LastMessage indexes its last
		/// element, so at least one chat message must have arrived before it is called.
		/// </summary>
		protected readonly List<LobbyChatMsg_t> Chat = new List<LobbyChatMsg_t>();

		protected SteamOn()
		{
			SteamAPI.StandInLoggedIn = true;
			NewProcess();
			Callback<LobbyChatMsg_t>.Create(Chat.Add);
			GameRun.Boot();
		}

		public virtual void Dispose()
		{
			PhotonNetwork.Disconnect();
			GameRun.Frames(2);
			GameRun.Reset();
			SteamAPI.StandInLoggedIn = false;
			SteamUtils.StandInGamepadText = null;
		}

		public static void NewProcess()
		{
			// Reflection on private static fields named _initialized and _initializing: if either
			// is renamed, GetField returns null and SetValue throws.
			foreach (Type type in new[] { typeof(SteamWrapper), typeof(SteamStatsWrapper) })
				foreach (string name in new[] { "_initialized", "_initializing" })
					type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}

		protected BitStream LastMessage(CSteamID lobby)
		{
			// Messages are read into a fixed 4096-byte buffer, and the sender and entry-type
			// outputs are discarded. The stream is opened in reading mode over the whole buffer.
			byte[] data = new byte[4096];
			SteamMatchmaking.GetLobbyChatEntry(lobby, (int)Chat[Chat.Count - 1].m_iChatID, out CSteamID sender, data, data.Length, out EChatEntryType type);
			return new BitStream(data) { Reading = true };
		}
	}
}
