// Stand-in for Photon PUN classic (1.x) data types: Hashtable, players, rooms, options, lobbies, enums, peers, settings.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public new object this[object key] { get => TryGetValue(key, out object v) ? v : null; set => base[key] = value; }
		public override string ToString() => "{" + string.Join(", ", this.Select(p => p.Key + "=" + p.Value)) + "}";
		internal void Merge(Hashtable other)
		{
			if (other == null) return;
			foreach (var p in other) { if (p.Value == null) Remove(p.Key); else base[p.Key] = p.Value; }
		}
		internal bool Contains(Hashtable expected) => expected == null || expected.All(p => TryGetValue(p.Key, out object v) && Equals(v, p.Value));
	}
}

public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, none = 4, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, ru = 11, rue = 12 }
public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }
public enum ServerConnection { MasterServer, GameServer, NameServer }
public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }
public enum MatchmakingMode : byte { FillRoom = 0, SerialMatching = 1, RandomMatching = 2 }
public enum DisconnectCause
{
	DisconnectByServerUserLimit = 1042, ExceptionOnConnect = 1023, DisconnectByServerTimeout = 1041, DisconnectByServerLogic = 1043,
	DisconnectByServerReasonUnknown = 1044, InvalidAuthentication = 32767, CustomAuthenticationFailed = 32755,
	AuthenticationTicketExpired = 32753, MaxCcuReached = 32757, InvalidRegion = 32756, SecurityExceptionOnConnect = 1022,
	DisconnectByClientTimeout = 1040, InternalReceiveException = 1039, Exception = 1026
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
	public string Name = "";
	public LobbyType Type = LobbyType.Default;
	public TypedLobby() { }
}

public class RoomOptions
{
	public bool IsVisible = true;
	public bool IsOpen = true;
	public byte MaxPlayers;
	public bool PublishUserId;
	public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
	public int ID { get; internal set; } = -1;
	public string UserId { get; internal set; }
	public string NickName { get; set; } = "";
	public bool IsLocal { get; internal set; }
	public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();

	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
	{
		// The properties are merged into the local cache at once, and the change is reported a
		// frame later. With expectedValues, the compare-and-set check runs here on the cache, not
		// on the Photon server.
		if (propertiesToSet == null || !CustomProperties.Contains(expectedValues)) return;
		CustomProperties.Merge(propertiesToSet);
		if (PhotonNetwork.inRoom) PhotonNetwork.Notify("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
	}
	public override string ToString() => $"#{ID:00} '{NickName}'";
}

public class Room
{
	internal readonly List<PhotonPlayer> Players = new List<PhotonPlayer>();
	internal TypedLobby Lobby;
	public string Name { get; internal set; }
	public int PlayerCount => Players.Count;
	/// <summary>
	/// Setting these only changes the local object. PUN also sends the change to the server from
	/// the master client.
	/// </summary>
	public int MaxPlayers { get; set; }
	public bool IsOpen { get; set; } = true;
	public bool IsVisible { get; set; } = true;
	public string[] ExpectedUsers { get; internal set; }
	public string[] PropertiesListedInLobby { get; internal set; } = new string[0];
	public ExitGames.Client.Photon.Hashtable CustomProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();

	/// <summary>
	/// As with players, changes apply locally without a server round trip.
	/// </summary>
	public void SetCustomProperties(ExitGames.Client.Photon.Hashtable propertiesToSet, ExitGames.Client.Photon.Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null || !CustomProperties.Contains(expectedValues)) return;
		CustomProperties.Merge(propertiesToSet);
		if (PhotonNetwork.room == this) PhotonNetwork.Notify("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}
	public void SetExpectedUsers(string[] expectedUsers) => ExpectedUsers = expectedUsers;
	public override string ToString() => $"Room: '{Name}' {(IsVisible ? "visible" : "hidden")},{(IsOpen ? "open" : "closed")} {MaxPlayers}p";
}

public class ServerSettings : ScriptableObject { }

public class LoadBalancingPeer { }

public class NetworkingPeer : LoadBalancingPeer
{
	public static string NameServerHost = "ns.exitgames.com";
}
