/*
 * Local player instance holding the player and character references.
 */
using Photon.Deterministic;
using Quantum;
using UnityEngine;

[LocalComponent(ComponentTypes.PlayerAnimation)]
public class PlayerInstance
{
    public PlayerReferences Player;
    public CharacterReferences Character;
}
