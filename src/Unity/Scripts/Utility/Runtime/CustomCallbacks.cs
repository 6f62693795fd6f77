/*
 * When a game starts, sends a new, empty RuntimePlayer for each local player and logs each player
 * index first.
 */
using UnityEngine;
using Quantum;

public class CustomCallbacks : QuantumCallbacks {
    public override void OnGameStart(QuantumGame game) {
        foreach (int localPlayer in game.GetLocalPlayers())
        {
            Debug.Log($"(start) sending player: {localPlayer}");
            game.SendPlayerData(localPlayer, new RuntimePlayer());
        }
    }
}
