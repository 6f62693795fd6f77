/// <summary>
/// Identifies network actions: Idle, connecting to Photon, and the room operations.
/// </summary>
public enum ENetworkAction {
    Idle,
    ConnectToPhotonAndGoToOnlineMenu,
    JoinRoom,
    SearchRoom,
    AssembleRoom,
    CreateRoom,
    RejoinNewRoom,
}
