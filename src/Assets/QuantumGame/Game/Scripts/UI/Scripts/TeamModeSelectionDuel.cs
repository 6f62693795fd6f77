/*
 * On state enter, makes the Duel button inactive when the private lobby has more than two players,
 * and active again with two or fewer.
 */
using Quantum.Retimed.Assets;

using UnityEngine;

public class TeamModeSelectionDuel : MonoBehaviour
{
    public UIButton Duel;

    public void OnStateEnter()
    {
        var numberOfPlayers = Game.Current.References.PrivateLobby.Players.Count;
        Duel.Inactive = numberOfPlayers > 2;
    }
}
