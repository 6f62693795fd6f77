/*
 * Contract for a private lobby: its joined players, removing one by index, joining local players
 * by device, and ownership and membership queries.
 */
using System.Collections.Generic;

namespace Steam
{
    public interface IPrivateLobby
    {
        void RemovePlayer(int index);
        List<JoinedPlayer> Players { get; }
        bool IsMaster(JoinedPlayer player);
        void JoinLocalPlayer(int deviceID, bool force);
        bool LobbyOwner();
        bool RemoteLobbyOwner();
        bool HasRemotePlayers();
        bool IsInLobby();
    }
}
