// Stand-in for Steamworks.NET (Steam API wrapper): not logged in unless a test switches it on; then one local user, lobbies, stats and leaderboards in memory.
using System;
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamAPI
	{
		private static bool _loggedIn;
		internal static bool Ready { get; private set; }

		public static bool StandInLoggedIn
		{
			get => _loggedIn;
			set
			{
				_loggedIn = value;
				Shutdown();
				SteamMatchmaking.Clear();
				SteamUserStats.Clear();
			}
		}

		/// <summary>
		/// No such call in Steam: everything done in steamCalls acts as the given user, and the
		/// built-in local user comes back even if steamCalls throws.
		/// </summary>
		public static void StandInAs(CSteamID user, Action steamCalls)
		{
			SteamUser.Local = user;
			try { steamCalls(); }
			finally { SteamUser.Local = SteamUser.Self; }
		}

		public static bool Init() => Ready = StandInLoggedIn;
		public static void RunCallbacks() { if (Ready) Dispatcher.Run(); }

		public static void Shutdown()
		{
			Ready = false;
			Dispatcher.Clear();
		}
	}

	public static class SteamUser
	{
		internal static readonly CSteamID Self = new CSteamID(0x0110000100000001UL);
		internal static CSteamID Local = Self;
		internal const string LocalName = "Player";

		public static CSteamID GetSteamID() => SteamAPI.Ready ? Local : CSteamID.Nil;
	}

	public static class SteamFriends
	{
		/// <summary>
		/// Always "Player" here, where Steam gives the logged-in user's own persona name.
		/// </summary>
		public static string GetPersonaName() => SteamAPI.Ready ? SteamUser.LocalName : "";
		/// <summary>
		/// No friend lookup here: any id but the built-in local one is named from its low 32 bits,
		/// so an id ending in 5 gives "Friend 5".
		/// </summary>
		public static string GetFriendPersonaName(CSteamID steamIDFriend) => !SteamAPI.Ready ? "" : steamIDFriend == SteamUser.Self ? SteamUser.LocalName : "Friend " + (steamIDFriend.m_SteamID & 0xFFFFFFFF);
		public static int GetSmallFriendAvatar(CSteamID steamIDFriend) => Avatar(steamIDFriend, 1);
		public static int GetMediumFriendAvatar(CSteamID steamIDFriend) => Avatar(steamIDFriend, 2);
		public static int GetLargeFriendAvatar(CSteamID steamIDFriend) => Avatar(steamIDFriend, 3);

		/// <summary>
		/// No overlay opens here: under StandInAs a join request from that user is posted,
		/// otherwise the overlay is reported opened and at once closed.
		/// </summary>
		public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
		{
			if (!SteamAPI.Ready) return;
			if (SteamUser.Local != SteamUser.Self)
			{
				Dispatcher.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = steamIDLobby, m_steamIDFriend = SteamUser.Local });
				return;
			}
			Dispatcher.Post(new GameOverlayActivated_t { m_bActive = 1 });
			Dispatcher.Post(new GameOverlayActivated_t { m_bActive = 0 });
		}

		/// <summary>
		/// Only the built-in local user has avatars, images 1 to 3; all others get 0, never the -1
		/// Steam returns while an image is still loading.
		/// </summary>
		private static int Avatar(CSteamID user, int image) => SteamAPI.Ready && user == SteamUser.Self ? image : 0;
	}

	public static class SteamUtils
	{
		private static readonly uint[] AvatarSizes = { 0, 32, 64, 184 };

		public static AppId_t GetAppID() => SteamAPI.Ready ? new AppId_t(760810) : new AppId_t(0);
		/// <summary>
		/// Read from the operating system's region setting, not from the IP address; the invariant
		/// region "IV" gives an empty string.
		/// </summary>
		public static string GetIPCountry() => SteamAPI.Ready && System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName is { Length: 2 } code && code != "IV" ? code : "";

		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			bool known = SteamAPI.Ready && iImage > 0 && iImage < AvatarSizes.Length;
			pnWidth = pnHeight = known ? AvatarSizes[iImage] : 0;
			return known;
		}

		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			if (!GetImageSize(iImage, out uint width, out uint height) || nDestBufferSize < width * height * 4 || pubDest.Length < nDestBufferSize) return false;
			Array.Clear(pubDest, 0, (int)(width * height * 4));
			return true;
		}

		public static string StandInGamepadText;
		private static string _enteredText = "";

		public static bool ShowGamepadTextInput(EGamepadTextInputMode eInputMode, EGamepadTextInputLineMode eLineInputMode, string pchDescription, uint unCharMax, string pchExistingText)
		{
			// Fails unless a test set StandInGamepadText, which is then submitted at once, cut to
			// unCharMax, with no one typing.
			if (!SteamAPI.Ready || StandInGamepadText == null) return false;
			_enteredText = StandInGamepadText.Length > unCharMax ? StandInGamepadText.Substring(0, (int)unCharMax) : StandInGamepadText;
			Dispatcher.Post(new GamepadTextInputDismissed_t { m_bSubmitted = true, m_unSubmittedText = (uint)_enteredText.Length });
			return true;
		}

		public static uint GetEnteredGamepadTextLength() => (uint)_enteredText.Length;

		public static bool GetEnteredGamepadTextInput(out string pchText, uint cchText)
		{
			pchText = _enteredText.Length > cchText ? _enteredText.Substring(0, (int)cchText) : _enteredText;
			return SteamAPI.Ready;
		}
	}

	public static class SteamMatchmaking
	{
		private sealed class Lobby
		{
			public CSteamID Id;
			public ELobbyType Type;
			public int MaxMembers;
			public CSteamID Owner;
			public readonly List<CSteamID> Members = new List<CSteamID>();
			public readonly List<KeyValuePair<string, string>> Data = new List<KeyValuePair<string, string>>();
			public readonly Dictionary<CSteamID, Dictionary<string, string>> MemberData = new Dictionary<CSteamID, Dictionary<string, string>>();
			public readonly List<byte[]> Chat = new List<byte[]>();
			public readonly List<CSteamID> ChatSenders = new List<CSteamID>();
		}

		private static readonly Dictionary<ulong, Lobby> Lobbies = new Dictionary<ulong, Lobby>();
		private static readonly List<(string key, string value, ELobbyComparison comparison)> Filters = new List<(string, string, ELobbyComparison)>();
		private static readonly List<CSteamID> Found = new List<CSteamID>();
		private static ulong _nextLobby;

		internal static void Clear()
		{
			Lobbies.Clear();
			Filters.Clear();
			Found.Clear();
		}

		private static void MemberChanged(Lobby lobby, EChatMemberStateChange change)
		{
			// Only changes made under StandInAs are reported, as if another member joined or left;
			// the built-in local user's own moves post nothing.
			if (SteamUser.Local != SteamUser.Self)
				Dispatcher.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_ulSteamIDUserChanged = SteamUser.Local.m_SteamID, m_ulSteamIDMakingChange = SteamUser.Local.m_SteamID, m_rgfChatMemberStateChange = (uint)change });
		}

		private static Lobby Get(CSteamID id) => SteamAPI.Ready && Lobbies.TryGetValue(id.m_SteamID, out var lobby) ? lobby : null;
		private static Lobby Joined(CSteamID id) => Get(id) is { } lobby && lobby.Members.Contains(SteamUser.Local) ? lobby : null;

		private static string Find(List<KeyValuePair<string, string>> data, string key)
		{
			foreach (var pair in data)
				if (pair.Key == key) return pair.Value;
			return "";
		}

		private static void Changed(Lobby lobby, CSteamID member) =>
			Dispatcher.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_ulSteamIDMember = member.m_SteamID, m_bSuccess = 1 });

		public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
		{
			if (!SteamAPI.Ready) return SteamAPICall_t.Invalid;
			var lobby = new Lobby { Id = new CSteamID(0x0186000000000000UL + ++_nextLobby), Type = eLobbyType, MaxMembers = cMaxMembers, Owner = SteamUser.Local };
			lobby.Members.Add(SteamUser.Local);
			Lobbies[lobby.Id.m_SteamID] = lobby;
			Dispatcher.Post(new LobbyEnter_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess });
			Changed(lobby, lobby.Id);
			return Dispatcher.Call(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.Id.m_SteamID });
		}

		public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
		{
			if (!SteamAPI.Ready) return SteamAPICall_t.Invalid;
			var lobby = Get(steamIDLobby);
			var response = lobby == null ? EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist
				: !lobby.Members.Contains(SteamUser.Local) && lobby.Members.Count >= lobby.MaxMembers ? EChatRoomEnterResponse.k_EChatRoomEnterResponseFull
				: EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess;
			if (response == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess && !lobby.Members.Contains(SteamUser.Local))
			{
				lobby.Members.Add(SteamUser.Local);
				MemberChanged(lobby, EChatMemberStateChange.k_EChatMemberStateChangeEntered);
			}
			return Dispatcher.Call(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = (uint)response });
		}

		public static void LeaveLobby(CSteamID steamIDLobby)
		{
			var lobby = Joined(steamIDLobby);
			if (lobby == null) return;
			lobby.Members.Remove(SteamUser.Local);
			lobby.MemberData.Remove(SteamUser.Local);
			MemberChanged(lobby, EChatMemberStateChange.k_EChatMemberStateChangeLeft);
			if (lobby.Members.Count == 0) Lobbies.Remove(lobby.Id.m_SteamID);
			else if (lobby.Owner == SteamUser.Local) lobby.Owner = lobby.Members[0];
		}

		public static int GetNumLobbyMembers(CSteamID steamIDLobby) => Joined(steamIDLobby)?.Members.Count ?? 0;

		public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) =>
			Joined(steamIDLobby) is { } lobby && iMember >= 0 && iMember < lobby.Members.Count ? lobby.Members[iMember] : CSteamID.Nil;

		public static CSteamID GetLobbyOwner(CSteamID steamIDLobby) => Joined(steamIDLobby)?.Owner ?? CSteamID.Nil;

		public static bool SetLobbyOwner(CSteamID steamIDLobby, CSteamID steamIDNewOwner)
		{
			var lobby = Joined(steamIDLobby);
			if (lobby == null || lobby.Owner != SteamUser.Local || !lobby.Members.Contains(steamIDNewOwner)) return false;
			lobby.Owner = steamIDNewOwner;
			Changed(lobby, lobby.Id);
			return true;
		}

		public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers)
		{
			var lobby = Joined(steamIDLobby);
			if (lobby == null || lobby.Owner != SteamUser.Local) return false;
			lobby.MaxMembers = cMaxMembers;
			return true;
		}

		public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) => Get(steamIDLobby) is { } lobby ? Find(lobby.Data, pchKey) : "";

		public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			var lobby = Joined(steamIDLobby);
			if (lobby == null || lobby.Owner != SteamUser.Local) return false;
			lobby.Data.RemoveAll(pair => pair.Key == pchKey);
			lobby.Data.Add(new KeyValuePair<string, string>(pchKey, pchValue));
			Changed(lobby, lobby.Id);
			return true;
		}

		public static int GetLobbyDataCount(CSteamID steamIDLobby) => Get(steamIDLobby)?.Data.Count ?? 0;

		public static bool GetLobbyDataByIndex(CSteamID steamIDLobby, int iLobbyData, out string pchKey, int cchKeyBufferSize, out string pchValue, int cchValueBufferSize)
		{
			pchKey = pchValue = "";
			var lobby = Get(steamIDLobby);
			if (lobby == null || iLobbyData < 0 || iLobbyData >= lobby.Data.Count) return false;
			pchKey = Truncate(lobby.Data[iLobbyData].Key, cchKeyBufferSize);
			pchValue = Truncate(lobby.Data[iLobbyData].Value, cchValueBufferSize);
			return true;
		}

		private static string Truncate(string text, int bufferSize) => text.Length < bufferSize ? text : text.Substring(0, Math.Max(0, bufferSize - 1));

		public static string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey) =>
			Joined(steamIDLobby) is { } lobby && lobby.MemberData.TryGetValue(steamIDUser, out var data) && data.TryGetValue(pchKey, out var value) ? value : "";

		public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue)
		{
			var lobby = Joined(steamIDLobby);
			if (lobby == null) return;
			if (!lobby.MemberData.TryGetValue(SteamUser.Local, out var data)) lobby.MemberData[SteamUser.Local] = data = new Dictionary<string, string>();
			data[pchKey] = pchValue;
			Changed(lobby, SteamUser.Local);
		}

		public static bool CompareLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, InteropHelp.UTF8StringHandle pchKey, string pchValue) =>
			GetLobbyMemberData(steamIDLobby, steamIDUser, pchKey.Value) == pchValue;

		public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
		{
			var lobby = Joined(steamIDLobby);
			if (lobby == null || cubMsgBody < 0 || cubMsgBody > pvMsgBody.Length) return false;
			var body = new byte[cubMsgBody];
			Array.Copy(pvMsgBody, body, cubMsgBody);
			lobby.Chat.Add(body);
			lobby.ChatSenders.Add(SteamUser.Local);
			Dispatcher.Post(new LobbyChatMsg_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_ulSteamIDUser = SteamUser.Local.m_SteamID, m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg, m_iChatID = (uint)(lobby.Chat.Count - 1) });
			return true;
		}

		public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID pSteamIDUser, byte[] pvData, int cubData, out EChatEntryType peChatEntryType)
		{
			pSteamIDUser = CSteamID.Nil;
			peChatEntryType = EChatEntryType.k_EChatEntryTypeInvalid;
			var lobby = Joined(steamIDLobby);
			if (lobby == null || iChatID < 0 || iChatID >= lobby.Chat.Count) return 0;
			pSteamIDUser = lobby.ChatSenders[iChatID];
			peChatEntryType = EChatEntryType.k_EChatEntryTypeChatMsg;
			int length = Math.Min(lobby.Chat[iChatID].Length, Math.Min(cubData, pvData.Length));
			Array.Copy(lobby.Chat[iChatID], pvData, length);
			return length;
		}

		public static void AddRequestLobbyListStringFilter(string pchKeyToMatch, string pchValueToMatch, ELobbyComparison eComparisonType) =>
			Filters.Add((pchKeyToMatch, pchValueToMatch, eComparisonType));

		public static SteamAPICall_t RequestLobbyList()
		{
			var filters = Filters.ToArray();
			Filters.Clear();
			if (!SteamAPI.Ready) return SteamAPICall_t.Invalid;
			Found.Clear();
			foreach (var lobby in Lobbies.Values)
			{
				if (lobby.Type != ELobbyType.k_ELobbyTypePublic && lobby.Type != ELobbyType.k_ELobbyTypeInvisible) continue;
				bool match = true;
				foreach (var filter in filters)
					match &= (Find(lobby.Data, filter.key) == filter.value) == (filter.comparison == ELobbyComparison.k_ELobbyComparisonEqual);
				if (match) Found.Add(lobby.Id);
			}
			return Dispatcher.Call(new LobbyMatchList_t { m_nLobbiesMatching = (uint)Found.Count });
		}

		public static CSteamID GetLobbyByIndex(int iLobby) => iLobby >= 0 && iLobby < Found.Count ? Found[iLobby] : CSteamID.Nil;
	}

	public static class SteamUserStats
	{
		private const ulong GameId = 760810;
		private static readonly Dictionary<string, int> IntStats = new Dictionary<string, int>();
		private static readonly Dictionary<string, float> FloatStats = new Dictionary<string, float>();
		private static readonly HashSet<string> Achievements = new HashSet<string>();
		private static readonly List<string> Leaderboards = new List<string>();
		private static readonly Dictionary<ulong, int> Scores = new Dictionary<ulong, int>();
		private static readonly List<LeaderboardEntry_t[]> Downloads = new List<LeaderboardEntry_t[]>();
		private static bool _received;

		internal static void Clear()
		{
			IntStats.Clear();
			FloatStats.Clear();
			Achievements.Clear();
			Leaderboards.Clear();
			Scores.Clear();
			Downloads.Clear();
			_received = false;
		}

		public static bool RequestCurrentStats()
		{
			if (!SteamAPI.Ready) return false;
			_received = true;
			Dispatcher.Post(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.Local });
			return true;
		}

		private static bool Available => SteamAPI.Ready && _received;

		public static bool GetStat(string pchName, out int pData)
		{
			pData = 0;
			// Any name is accepted and an unknown stat reads as 0 with true, where Steam returns
			// false for stats not defined for the app; here SetStat and SetAchievement also accept
			// any name.
			return Available && (IntStats.TryGetValue(pchName, out pData) || true);
		}

		public static bool GetStat(string pchName, out float pData)
		{
			pData = 0f;
			return Available && (FloatStats.TryGetValue(pchName, out pData) || true);
		}

		public static bool SetStat(string pchName, int nData)
		{
			if (!Available) return false;
			IntStats[pchName] = nData;
			return true;
		}

		public static bool SetStat(string pchName, float fData)
		{
			if (!Available) return false;
			FloatStats[pchName] = fData;
			return true;
		}

		public static bool SetAchievement(string pchName) => Available && (Achievements.Add(pchName) || true);

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = Available && Achievements.Contains(pchName);
			return Available;
		}

		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (!Available) return false;
			IntStats.Clear();
			FloatStats.Clear();
			if (bAchievementsToo) Achievements.Clear();
			return true;
		}

		public static bool StoreStats()
		{
			if (!Available) return false;
			Dispatcher.Post(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
			return true;
		}

		public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
		{
			if (!SteamAPI.Ready) return SteamAPICall_t.Invalid;
			// An unknown name creates a board here, where Steam's FindLeaderboard reports it not
			// found; handles are the board's position plus one, so the first is 1.
			if (!Leaderboards.Contains(pchLeaderboardName)) Leaderboards.Add(pchLeaderboardName);
			var handle = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)Leaderboards.IndexOf(pchLeaderboardName) + 1 };
			return Dispatcher.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = handle, m_bLeaderboardFound = 1 });
		}

		public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
		{
			if (!SteamAPI.Ready) return SteamAPICall_t.Invalid;
			bool has = Scores.TryGetValue(hSteamLeaderboard.m_SteamLeaderboard, out int score);
			bool inRange = eLeaderboardDataRequest != ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal || (nRangeStart <= 1 && nRangeEnd >= 1);
			// At most one entry, the local user's own score at rank 1; ranges are checked only for
			// a global request, and details are never kept.
			var entries = has && inRange ? new[] { new LeaderboardEntry_t { m_steamIDUser = SteamUser.Local, m_nGlobalRank = 1, m_nScore = score } } : new LeaderboardEntry_t[0];
			Downloads.Add(entries);
			return Dispatcher.Call(new LeaderboardScoresDownloaded_t
			{
				m_hSteamLeaderboard = hSteamLeaderboard,
				m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)Downloads.Count },
				m_cEntryCount = entries.Length,
			});
		}

		public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
		{
			pLeaderboardEntry = default;
			int download = (int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1;
			if (!SteamAPI.Ready || download < 0 || download >= Downloads.Count || index < 0 || index >= Downloads[download].Length) return false;
			pLeaderboardEntry = Downloads[download][index];
			return true;
		}

		public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
		{
			ulong board = hSteamLeaderboard.m_SteamLeaderboard;
			if (!SteamAPI.Ready || board == 0 || board > (ulong)Leaderboards.Count) return SteamAPICall_t.Invalid;
			bool had = Scores.TryGetValue(board, out int previous);
			// Higher always wins here, whatever the board's sort order, and None acts like
			// KeepBest: previous 50, upload 40 keeps 50 and reports no change; ranks are always 1.
			bool changed = !had || (eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate ? nScore != previous : nScore > previous);
			if (changed) Scores[board] = nScore;
			return Dispatcher.Call(new LeaderboardScoreUploaded_t
			{
				m_bSuccess = 1,
				m_hSteamLeaderboard = hSteamLeaderboard,
				m_nScore = nScore,
				m_bScoreChanged = (byte)(changed ? 1 : 0),
				m_nGlobalRankNew = 1,
				m_nGlobalRankPrevious = had ? 1 : 0,
			});
		}
	}
}
