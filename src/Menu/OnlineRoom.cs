/*
 * Takes a snapshot of the current Photon room that can be used after leaving it: the players' user
 * ids, the region and the NEXT_ROOM_KEY id.
 */
using Quantum.Retimed.Util;
using UnityEngine;

public struct OnlineRoom {
    public bool Valid;
    public string[] Players;
    public string NextRoomID;
    public CloudRegionCode Region;

    public void FetchRoomData() {
        if (PhotonNetwork.inRoom) {
            // Valid only when the room carries NEXT_ROOM_KEY, which both create actions set.
            Valid      = QuantumRoomHelper.TryGetValue(PhotonNetwork.room.CustomProperties, QuantumRoom.NEXT_ROOM_KEY, out NextRoomID);
            Players    = ArrayUtil.Select(PhotonNetwork.playerList, p => p.UserId);
            Region     = PhotonNetwork.CloudRegion;
            Debug.Log($"FetchingRoomData {PhotonNetwork.room.PlayerCount}");
        } else {
            // Only Valid is cleared; the other fields keep their earlier values.
            Valid   = false;
            Debug.Log("Tried to fetch room data not in room");
        }
    }
}
