// Stand-in for Photon PUN classic (1.x) PhotonNetwork: an in-process server that holds only the local player's own room (no other room is ever found or joined); callbacks reach MonoBehaviours next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings;
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
	public static readonly PhotonPlayer player = new PhotonPlayer { IsLocal = true };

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
	/// <summary>
	/// This is local unscaled time, not the server-synchronized time that PUN provides.
	/// </summary>
	public static double time => (uint)(Time.unscaledTime * 1000f) / 1000.0;

	/// <summary>
	/// This always uses the eu region and ignores the server settings, whereas PUN reads the region
	/// and app from PhotonServerSettings.
	/// </summary>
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

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null) =>
		RoomOp("CreateRoom", () => Create(roomName, roomOptions, typedLobby, expectedUsers));

	/// <summary>
	/// This always fails through the callback because no other room exists here. PUN can join an
	/// existing room by name.
	/// </summary>
	public static bool JoinRoom(string roomName, string[] expectedUsers = null) =>
		RoomOp("JoinRoom", () => Send("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" }));

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null) =>
		RoomOp("JoinOrCreateRoom", () => Create(roomName, roomOptions, typedLobby, expectedUsers));

	/// <summary>
	/// This always fails, as PUN does when no matching room is found.
	/// </summary>
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null) =>
		RoomOp("JoinRandomRoom", () => Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		if (customProperties == null)
		{
			customProperties = new Hashtable();
			foreach (object k in player.CustomProperties.Keys) customProperties[k] = null;
		}
		player.SetCustomProperties(customProperties);
	}

	static bool RoomOp(string op, Action result)
	{
		if (!connectedAndReady || s_room != null)
		{
			Debug.LogError($"{op} failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnConnectedToMaster.");
			return false;
		}
		s_transition = true;
		Schedule(() =>
		{
			s_transition = false;
			result();
		});
		return true;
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
		// The actor number keeps counting up across rooms (1, then 2, ...), while Photon gives the
		// first actor in a fresh room the number 1.
		player.ID = ++s_nextActor;
		r.Players.Add(player);
		s_room = r;
		Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	static void RemoveFromRoom()
	{
		if (s_room == null) return;
		s_room.Players.Remove(player);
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
}

public class PhotonHandler : MonoBehaviour
{
	void Update() => PhotonNetwork.Service();
}
