namespace Quantum {
  using System;

  /// <summary>
  /// Select the way to generate the ClientId is a RuntimeConfig of a RuntimePlayer.
  /// </summary>
  public static class ClientIdProvider {
    public enum Type {
      NewGuid        = 0,
      PhotonNickname = 1,
      PhotonUserId   = 2
    }

    /// <summary>
    /// Nickname and UserId come from the local Photon player; a value outside the enum yields an
    /// empty string.
    /// </summary>
    public static string CreateClientId(Type type) {
      switch (type) {
        case Type.NewGuid:
          return Guid.NewGuid().ToString();
        case Type.PhotonNickname:
          return global::PhotonNetwork.player.NickName;
        case Type.PhotonUserId:
          return global::PhotonNetwork.player.UserId;
        default:
          return String.Empty;
      }
    }
  }
}
