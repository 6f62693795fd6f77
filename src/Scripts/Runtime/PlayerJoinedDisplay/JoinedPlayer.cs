/*
 * Holds one joined player's identity and display data. Serialize passes SteamID, UserID, DeviceID,
 * Name and PlaceHolderImageIndex through a bit stream in a fixed order, so both ends must use that
 * same order. The local and appendix flags and the avatar texture are not part of it.
 */
using Photon.Deterministic;
using System;
using UnityEngine;

namespace Steam
{
  public class JoinedPlayer
  {
    public bool IsLocal;
    public bool IsAppendix;
    public ulong SteamID;
    public String UserID;
    public int DeviceID;
    public string Name;
    public Texture2D Avatar;
    public int PlaceHolderImageIndex = -1;

    public void Serialize(BitStream stream)
    {
      stream.Serialize(ref SteamID);
      stream.Serialize(ref UserID);
      stream.Serialize(ref DeviceID);
      stream.Serialize(ref Name);
      stream.Serialize(ref PlaceHolderImageIndex);
    }
  }
}
