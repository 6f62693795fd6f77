// Stand-in for Steamworks.NET (Steam API wrapper): ids, handles, enums, callback structs and the callback dispatch.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public struct CSteamID : IEquatable<CSteamID>
	{
		public ulong m_SteamID;
		public static readonly CSteamID Nil = new CSteamID();
		public static readonly CSteamID NotInitYetGS = new CSteamID(1);

		public CSteamID(ulong id) { m_SteamID = id; }

		public bool IsValid()
		{
			ulong type = (m_SteamID >> 52) & 0xF, universe = m_SteamID >> 56;
			return type >= 1 && type <= 10 && universe >= 1 && universe <= 4 && (m_SteamID & 0xFFFFFFFF) != 0;
		}

		public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
		public override bool Equals(object obj) => obj is CSteamID other && Equals(other);
		public override int GetHashCode() => m_SteamID.GetHashCode();
		public override string ToString() => m_SteamID.ToString();
		public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
		public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
	}

	public struct SteamAPICall_t
	{
		public ulong m_SteamAPICall;
		public static readonly SteamAPICall_t Invalid = new SteamAPICall_t();
		public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
	}

	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { m_AppId = value; }
		public override string ToString() => m_AppId.ToString();
	}

	public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }
	public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }

	public static class InteropHelp
	{
		public sealed class UTF8StringHandle
		{
			/// <summary>
			/// Holds the string as is; Steamworks.NET copies it into native UTF-8 memory and must
			/// be disposed.
			/// </summary>
			internal readonly string Value;
			public UTF8StringHandle(string str) { Value = str; }
		}
	}

	/// <summary>
	/// Only a few of Steam's values are defined in these enums.
	/// </summary>
	public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3, k_EResultAccessDenied = 15 }
	public enum EChatRoomEnterResponse { k_EChatRoomEnterResponseSuccess = 1, k_EChatRoomEnterResponseDoesntExist = 2, k_EChatRoomEnterResponseNotAllowed = 3, k_EChatRoomEnterResponseFull = 4, k_EChatRoomEnterResponseError = 5 }
	public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2, k_ELobbyTypeInvisible = 3 }
	public enum ELobbyComparison { k_ELobbyComparisonEqual = 0, k_ELobbyComparisonNotEqual = 3 }
	[Flags] public enum EChatMemberStateChange { k_EChatMemberStateChangeEntered = 0x0001, k_EChatMemberStateChangeLeft = 0x0002 }
	public enum EChatEntryType { k_EChatEntryTypeInvalid = 0, k_EChatEntryTypeChatMsg = 1 }
	[Flags] public enum EPersonaChange { k_EPersonaChangeName = 0x0001, k_EPersonaChangeAvatar = 0x0040 }
	public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal = 0, k_ELeaderboardDataRequestGlobalAroundUser = 1, k_ELeaderboardDataRequestFriends = 2 }
	public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone = 0, k_ELeaderboardUploadScoreMethodKeepBest = 1, k_ELeaderboardUploadScoreMethodForceUpdate = 2 }
	public enum EGamepadTextInputMode { k_EGamepadTextInputModeNormal = 0, k_EGamepadTextInputModePassword = 1 }
	public enum EGamepadTextInputLineMode { k_EGamepadTextInputLineModeSingleLine = 0, k_EGamepadTextInputLineModeMultipleLines = 1 }

	public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
	public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; public uint m_EChatRoomEnterResponse; }
	public struct LobbyChatUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUserChanged; public ulong m_ulSteamIDMakingChange; public uint m_rgfChatMemberStateChange; }
	public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDMember; public byte m_bSuccess; }
	public struct LobbyChatMsg_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDUser; public byte m_eChatEntryType; public uint m_iChatID; }
	public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
	public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; public CSteamID m_steamIDFriend; }
	public struct PersonaStateChange_t { public ulong m_ulSteamID; public EPersonaChange m_nChangeFlags; }
	public struct AvatarImageLoaded_t { public CSteamID m_steamID; }
	public struct UserStatsReceived_t { public ulong m_nGameID; public EResult m_eResult; public CSteamID m_steamIDUser; }
	public struct UserStatsStored_t { public ulong m_nGameID; public EResult m_eResult; }
	public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
	public struct LeaderboardScoresDownloaded_t { public SteamLeaderboard_t m_hSteamLeaderboard; public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries; public int m_cEntryCount; }
	public struct LeaderboardScoreUploaded_t { public byte m_bSuccess; public SteamLeaderboard_t m_hSteamLeaderboard; public int m_nScore; public byte m_bScoreChanged; public int m_nGlobalRankNew; public int m_nGlobalRankPrevious; }
	public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank; public int m_nScore; }
	public struct GamepadTextInputDismissed_t { public bool m_bSubmitted; public uint m_unSubmittedText; }
	public struct GameOverlayActivated_t { public byte m_bActive; }

	internal static class Dispatcher
	{
		private static readonly List<Action> Queue = new List<Action>();
		private static ulong _nextCall;

		internal static void Post<T>(T data) => Queue.Add(() => Callback<T>.Raise(data));

		internal static SteamAPICall_t Call<T>(T result)
		{
			var handle = new SteamAPICall_t(++_nextCall);
			Queue.Add(() => CallResult<T>.Complete(handle, result));
			return handle;
		}

		internal static void Run()
		{
			// Work posted while this runs waits for the next RunCallbacks, which does nothing
			// until Init has succeeded.
			var due = Queue.ToArray();
			Queue.Clear();
			foreach (var action in due) action();
		}

		internal static void Clear() => Queue.Clear();
	}

	public sealed class Callback<T>
	{
		private static readonly List<Callback<T>> Registered = new List<Callback<T>>();
		private readonly Action<T> _func;

		private Callback(Action<T> func) { _func = func; }

		public static Callback<T> Create(Action<T> func)
		{
			var callback = new Callback<T>(func);
			Registered.Add(callback);
			return callback;
		}

		internal static void Raise(T data)
		{
			foreach (var callback in Registered.ToArray())
			{
				// A callback whose delegate belongs to a destroyed Unity object is dropped here;
				// Steamworks.NET keeps it until Dispose or Unregister, which this stub lacks.
				if (callback._func?.Target is UnityEngine.Object owner && owner == null) Registered.Remove(callback);
				else callback._func?.Invoke(data);
			}
		}
	}

	public sealed class CallResult<T>
	{
		private static readonly List<CallResult<T>> Pending = new List<CallResult<T>>();
		private Action<T, bool> _func;
		private SteamAPICall_t _call;

		public CallResult(Action<T, bool> func = null) { _func = func; }

		public static CallResult<T> Create(Action<T, bool> func = null) => new CallResult<T>(func);

		public void Set(SteamAPICall_t hAPICall, Action<T, bool> func = null)
		{
			if (func != null) _func = func;
			_call = hAPICall;
			if (hAPICall.m_SteamAPICall == 0) Pending.Remove(this);
			else if (!Pending.Contains(this)) Pending.Add(this);
		}

		public bool IsActive() => _call.m_SteamAPICall != 0;

		internal static void Complete(SteamAPICall_t call, T result)
		{
			foreach (var pending in Pending.ToArray())
			{
				if (pending._call.m_SteamAPICall != call.m_SteamAPICall) continue;
				pending._call = SteamAPICall_t.Invalid;
				Pending.Remove(pending);
				// The failure flag is always false here, where Steam can report an I/O failure.
				pending._func?.Invoke(result, false);
			}
		}
	}
}
