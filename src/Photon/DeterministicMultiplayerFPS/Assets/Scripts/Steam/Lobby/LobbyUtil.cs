/*
 * Packs lobby gameplay choices and match-start details into one shared byte buffer and sends them
 * as Steam lobby chat messages. GameplaySelection holds the menu state and round settings,
 * compares them field by field, and writes or reads them in a fixed order. Each LobbyUtil send
 * method rewinds the single static stream, writes a message-type byte, writes the payload, then
 * sends only the bytes written.
 */
namespace Steam {
  using Photon.Deterministic;
  using Quantum;
  using Quantum.Retimed.Assets;
  using Steamworks;
  using UnityEngine;

  public struct GameplaySelection {
    public enum SearchState { None, Searching, WaitingForAdditionalPlayers, StartMatch }

    public EGameState State;
    public RoundMode RoundMode;
    public int BOxTargetRoundWins;
    public TeamMode TeamMode;
    public EMatchType MatchType;
    public SearchState Search;

    public GameplaySelection(EGameState state, RoundSettings settings, EMatchType matchType, SearchState searchState) {
      State = state;
      RoundMode = settings.RoundMode;
      BOxTargetRoundWins = settings.BOxTargetRoundWins;
      TeamMode = settings.TeamMode;
      MatchType = matchType;
      Search = searchState;
    }

    public bool Equals(GameplaySelection gameplaySelection) {
      return State           == gameplaySelection.State           &&
             RoundMode       == gameplaySelection.RoundMode       &&
             BOxTargetRoundWins    == gameplaySelection.BOxTargetRoundWins    &&
             TeamMode        == gameplaySelection.TeamMode        &&
             MatchType       == gameplaySelection.MatchType       &&
             Search          == gameplaySelection.Search;
    }

    /// <summary>
    /// The direction comes from _stream.Writing, and reads must keep the write order. Each value is
    /// cast to a byte, so anything above 255 wraps, e.g. a BOxTargetRoundWins of 300 arrives as 44.
    /// </summary>
    public void Serialize(BitStream _stream) {
      if (_stream.Writing) {
        _stream.WriteByte((byte)State);
        _stream.WriteByte((byte)RoundMode);
        _stream.WriteByte((byte)BOxTargetRoundWins);
        _stream.WriteByte((byte)TeamMode);
        _stream.WriteByte((byte)MatchType);
        _stream.WriteByte((byte)Search);
      } else {

      State        = (EGameState)_stream.ReadByte();
      RoundMode    = (RoundMode) _stream.ReadByte();
      BOxTargetRoundWins = _stream.ReadByte();
      TeamMode     = (TeamMode)  _stream.ReadByte();
      MatchType    = (EMatchType)_stream.ReadByte();
      Search       = (SearchState)  _stream.ReadByte();
      }
    }
  }

  public static class LobbyUtil {
    /// <summary>
    /// Both send methods share this fixed 4096-byte buffer, so a message must fit in it, and each
    /// send overwrites the last message.
    /// </summary>
    private static byte[] _dataBuffer;
    private static BitStream _stream;

    static LobbyUtil() {
      _dataBuffer = new byte[4096];
      _stream     = new BitStream(_dataBuffer);
    }

    public static void SendStartCharacterSelectionMessage(CSteamID lobby, CloudRegionCode region, string roomID, RoundSettings settings) {
      // Rewinding to bit 0 makes the message start at the front of the buffer, and setting Writing
      // sends Serialize calls down their write branch.
      _stream.Position = 0;
      _stream.Writing  = true;

      _stream.WriteByte((byte)MessageType.StartCharacterSelection);
      _stream.WriteByte((byte)region);
      _stream.WriteString(roomID);
      settings.Serialize(_stream);

      // Position counts bits, so the byte length rounds up, e.g. 13 bits gives 2 bytes.
      SteamMatchmaking.SendLobbyChatMsg(lobby, _dataBuffer,(Mathf.CeilToInt(_stream.Position / 8f)));
    }
    
    public static void SendGameplaySelectionUpdate(CSteamID lobby, GameplaySelection gameplay) {
      _stream.Position = 0;
      _stream.Writing  = true;

      _stream.WriteByte((byte)MessageType.GameplaySelectionUpdate);
      gameplay.Serialize(_stream);
      
      SteamMatchmaking.SendLobbyChatMsg(lobby, _dataBuffer,(Mathf.CeilToInt(_stream.Position / 8f)));
    }
  }
}
