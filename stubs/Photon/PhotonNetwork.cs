// Stand-in for Photon PUN classic (1.x) PhotonNetwork: an in-process server with in-memory rooms; callbacks reach MonoBehaviours next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings;
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static readonly PhotonPlayer player = new PhotonPlayer { IsLocal = true };

	static readonly Dictionary<string, Room> s_rooms = new Dictionary<string, Room>();
	static readonly List<KeyValuePair<int, Action>> s_pending = new List<KeyValuePair<int, Action>>();
	static PhotonHandler s_handler;
	static Room s_room;
	static bool s_transition;
	static int s_nextActor;

	public static ConnectionState connectionState { get; private set; } = ConnectionState.Disconnected;
	public static bool connected => connectionState == ConnectionState.Connected;
	public static bool connectedAndReady => connected && !s_transition;
	public static bool inRoom => connected && s_room != null;
	public static Room room => inRoom ? s_room : null;
	public static ServerConnection Server => s_room != null ? ServerConnection.GameServer : ServerConnection.MasterServer;
	public static CloudRegionCode CloudRegion { get; private set; } = CloudRegionCode.none;
	public static bool isMasterClient => inRoom;
	public static PhotonPlayer[] playerList => new[] { player };
	public static string playerName { get => player.NickName; set => player.NickName = value; }
	public static double time => (uint)(Time.unscaledTime * 1000f) / 1000.0;

	public static bool ConnectUsingSettings(string gameVersion) => ConnectToRegion(CloudRegionCode.eu, gameVersion);

	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		if (connectionState != ConnectionState.Disconnected) { Debug.LogWarning($"ConnectToRegion() failed. Can only connect while in state 'Disconnected'. Current state: {connectionState}"); return false; }
		connectionState = ConnectionState.Connecting;
		s_transition = true;
		Schedule(() =>
		{
			if (connectionState != ConnectionState.Connecting) return;
			connectionState = ConnectionState.Connected;
			CloudRegion = region;
			player.UserId = player.UserId ?? Guid.NewGuid().ToString();
			s_transition = false;
			Send("OnConnectedToMaster");
		});
		return true;
	}

	public static void Disconnect()
	{
		if (connectionState == ConnectionState.Disconnected) return;
		connectionState = ConnectionState.Disconnecting;
		s_transition = true;
		s_pending.Clear();
		Schedule(() =>
		{
			bool wasInRoom = s_room != null;
			RemoveFromRoom();
			connectionState = ConnectionState.Disconnected;
			CloudRegion = CloudRegionCode.none;
			s_transition = false;
			if (wasInRoom) Send("OnLeftRoom");
			Send("OnDisconnectedFromPhoton");
		});
	}

	public static bool LeaveRoom(bool becomeInactive = true)
	{
		if (!inRoom) { Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room."); return false; }
		s_transition = true;
		Schedule(() =>
		{
			RemoveFromRoom();
			Send("OnLeftRoom");
			Schedule(() => { s_transition = false; if (connected) Send("OnConnectedToMaster"); });
		});
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
	{
		if (!ReadyForRoomOp("CreateRoom")) return false;
		s_transition = true;
		Schedule(() =>
		{
			s_transition = false;
			if (roomName != null && s_rooms.ContainsKey(roomName)) { Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." }); return; }
			Create(roomName, roomOptions, typedLobby, expectedUsers);
		});
		return true;
	}

	public static bool JoinRoom(string roomName, string[] expectedUsers = null)
	{
		if (!ReadyForRoomOp("JoinRoom")) return false;
		s_transition = true;
		Schedule(() =>
		{
			s_transition = false;
			if (roomName == null || !s_rooms.TryGetValue(roomName, out Room r)) { Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" }); return; }
			string error = CanJoin(r, expectedUsers);
			if (error != null) { Send("OnPhotonJoinRoomFailed", new object[] { (short)(error == "Game full" ? 32765 : 32764), error }); return; }
			Join(r, expectedUsers);
		});
		return true;
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
	{
		if (!ReadyForRoomOp("JoinOrCreateRoom")) return false;
		s_transition = true;
		Schedule(() =>
		{
			s_transition = false;
			if (roomName == null || !s_rooms.TryGetValue(roomName, out Room r)) { Create(roomName, roomOptions, typedLobby, expectedUsers); return; }
			string error = CanJoin(r, expectedUsers);
			if (error != null) Send("OnPhotonJoinRoomFailed", new object[] { (short)(error == "Game full" ? 32765 : 32764), error });
			else Join(r, expectedUsers);
		});
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
	{
		if (!ReadyForRoomOp("JoinRandomRoom")) return false;
		s_transition = true;
		Schedule(() =>
		{
			s_transition = false;
			var lobby = typedLobby ?? TypedLobby.Default;
			Room found = s_rooms.Values.FirstOrDefault(r => r.IsVisible && r.Lobby.Same(lobby) && CanJoin(r, expectedUsers) == null
				&& (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers) && r.CustomProperties.Contains(expectedCustomRoomProperties)
				&& (lobby.Type != LobbyType.SqlLobby || string.IsNullOrEmpty(sqlLobbyFilter) || SqlFilter.Matches(sqlLobbyFilter, r)));
			if (found == null) Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
			else Join(found, expectedUsers);
		});
		return true;
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		if (customProperties == null)
		{
			customProperties = new Hashtable();
			foreach (object k in player.CustomProperties.Keys) customProperties[k] = null;
		}
		player.SetCustomProperties(customProperties);
	}

	static bool ReadyForRoomOp(string op)
	{
		if (connectedAndReady && s_room == null) return true;
		Debug.LogError($"{op} failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnConnectedToMaster.");
		return false;
	}

	static string CanJoin(Room r, string[] expectedUsers)
	{
		if (!r.IsOpen) return "Game closed";
		if (r.MaxPlayers == 0) return null;
		var expected = r.ExpectedUsers ?? new string[0];
		int reserved = expected.Count(u => u != player.UserId && r.Players.All(p => p.UserId != u));
		int extra = (expectedUsers ?? new string[0]).Count(u => !expected.Contains(u));
		return r.PlayerCount + reserved + 1 + extra > r.MaxPlayers ? "Game full" : null;
	}

	static void Create(string roomName, RoomOptions options, TypedLobby lobby, string[] expectedUsers)
	{
		options = options ?? new RoomOptions();
		var r = new Room
		{
			Name = roomName ?? Guid.NewGuid().ToString(), MaxPlayers = options.MaxPlayers, IsOpen = options.IsOpen, IsVisible = options.IsVisible,
			ExpectedUsers = expectedUsers, PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0], Lobby = lobby ?? TypedLobby.Default
		};
		r.CustomProperties.Merge(options.CustomRoomProperties);
		s_rooms[r.Name] = r;
		Enter(r);
		Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	static void Join(Room r, string[] expectedUsers)
	{
		if (expectedUsers != null && expectedUsers.Length > 0) r.ExpectedUsers = (r.ExpectedUsers ?? new string[0]).Union(expectedUsers).ToArray();
		Enter(r);
		Send("OnJoinedRoom");
	}

	static void Enter(Room r)
	{
		player.ID = ++s_nextActor;
		r.Players.Add(player);
		s_room = r;
	}

	static void RemoveFromRoom()
	{
		if (s_room == null) return;
		s_room.Players.Remove(player);
		if (s_room.PlayerCount == 0) s_rooms.Remove(s_room.Name);
		s_room = null;
		player.ID = -1;
	}

	static void Schedule(Action action)
	{
		if (s_handler == null)
		{
			var go = new GameObject("PhotonMono") { hideFlags = HideFlags.HideAndDontSave };
			Object.DontDestroyOnLoad(go);
			s_handler = go.AddComponent<PhotonHandler>();
		}
		s_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	internal static void Service()
	{
		for (int i = 0; i < s_pending.Count; i++)
		{
			if (s_pending[i].Key == Time.frameCount) continue;
			var action = s_pending[i].Value;
			s_pending.RemoveAt(i--);
			action();
		}
	}

	internal static void Notify(string method, object arg = null) => Schedule(() => Send(method, arg));

	static void Send(string method, object arg = null)
	{
		foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
		{
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
				if (m == null) continue;
				try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				break;
			}
		}
	}

	static class SqlFilter
	{
		static readonly Regex Token = new Regex(@"\s*(\d+(?:\.\d+)?|'[^']*'|[A-Za-z_]\w*|<=|>=|<>|!=|==|[()=<>&|+\-])");
		static List<string> s_tokens;
		static int s_pos;
		static Room s_room;

		public static bool Matches(string filter, Room r)
		{
			s_tokens = Token.Matches(filter).Cast<Match>().Select(m => m.Groups[1].Value).ToList();
			s_pos = 0;
			s_room = r;
			return Truth(Or());
		}

		static string Peek => s_pos < s_tokens.Count ? s_tokens[s_pos] : null;
		static bool Accept(string t) { if (!string.Equals(Peek, t, StringComparison.OrdinalIgnoreCase)) return false; s_pos++; return true; }
		static object Or() { object l = And(); while (Accept("OR")) { object r = And(); l = Truth(l) || Truth(r); } return l; }
		static object And() { object l = Not(); while (Accept("AND")) { object r = Not(); l = Truth(l) && Truth(r); } return l; }
		static object Not() => Accept("NOT") ? !Truth(Not()) : Compare();

		static object Compare()
		{
			object l = Bits();
			string op = Peek;
			if (op != "=" && op != "==" && op != "!=" && op != "<>" && op != "<" && op != ">" && op != "<=" && op != ">=") return l;
			s_pos++;
			object r = Bits();
			if (l == null || r == null) return false;
			double a = Num(l), b = Num(r);
			int c = double.IsNaN(a) || double.IsNaN(b) ? string.CompareOrdinal(Convert.ToString(l, CultureInfo.InvariantCulture), Convert.ToString(r, CultureInfo.InvariantCulture)) : a.CompareTo(b);
			switch (op) { case "<": return c < 0; case ">": return c > 0; case "<=": return c <= 0; case ">=": return c >= 0; case "!=": case "<>": return c != 0; default: return c == 0; }
		}

		static object Bits()
		{
			object l = Sum();
			while (Peek == "&" || Peek == "|")
			{
				bool and = s_tokens[s_pos++] == "&";
				long a = (long)Num(l), b = (long)Num(Sum());
				l = (double)(and ? a & b : a | b);
			}
			return l;
		}

		static object Sum()
		{
			object l = Atom();
			while (Peek == "+" || Peek == "-") { bool plus = s_tokens[s_pos++] == "+"; double r = Num(Atom()); l = plus ? Num(l) + r : Num(l) - r; }
			return l;
		}

		static object Atom()
		{
			string t = Peek;
			s_pos++;
			if (t == null) return null;
			if (t == "(") { object v = Or(); Accept(")"); return v; }
			if (t == "-") return -Num(Atom());
			if (t.StartsWith("'")) return t.Substring(1, t.Length - 2);
			if (char.IsDigit(t[0])) return double.Parse(t, CultureInfo.InvariantCulture);
			if (t.Equals("NULL", StringComparison.OrdinalIgnoreCase)) return null;
			return s_room.PropertiesListedInLobby.Contains(t) ? s_room.CustomProperties[t] : null;
		}

		static double Num(object v)
		{
			switch (v)
			{
				case null: return double.NaN;
				case bool b: return b ? 1 : 0;
				case string s: return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN;
				case IConvertible c: return c.ToDouble(CultureInfo.InvariantCulture);
				default: return double.NaN;
			}
		}

		static bool Truth(object v) => v is bool b ? b : !double.IsNaN(Num(v)) && Num(v) != 0;
	}
}

public class PhotonHandler : MonoBehaviour
{
	void Update() => PhotonNetwork.Service();
}
