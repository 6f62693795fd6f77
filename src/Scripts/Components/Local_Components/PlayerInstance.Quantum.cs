using Photon.Deterministic;
using Quantum;
using UnityEngine;

[LocalComponent(ComponentTypes.PlayerCharacter)]
public class PlayerInstance
{
    public PlayerReferences Player;
    public CharacterReferences Character;
}
