/*
 * Holds a constant input interval and code that chooses which Rewired joystick layouts are enabled
 * per player in the Action and UI categories. `InputData` only carries a next-input time.
 */
using Quantum;
using Quantum.Retimed.Assets;
using Quantum.Retimed.Policy;
using Quantum.Retimed.Util;
using Rewired;
using System;
using UnityEngine;
using MapType = Rewired.ControllerType;
using Player = Rewired.Player;

public class InputData
{
    public float NextInput;
}

public static class InputSystem
{
    public const float RANDOM_INPUT_INTERVAL = 0.3f;

    /// <summary>
    /// Applies the layout choice to every player in `InputHandler`'s list, in both the Action and
    /// UI categories.
    /// </summary>
    public static void SetPlatformJoysticLayoutForAllPlayersAndCategories()
    {
        var players = InputHandler.RewiredPlayers;
        for (int i = 0; i < players.Count; i++)
        {
            SetPlatformJoysticLayout(players[i], (int)InputActionCategory.Action);
            SetPlatformJoysticLayout(players[i], (int)InputActionCategory.UI);
        }
    }

    public static void SetPlatformJoysticLayout(Player player, int rewiredCategory)
    {
        // Both flags are false, so each call enables the two Switch layouts and disables Default
        // in the given category.
        bool enableHorizintal = false;
        bool enableVertical = false;
        player.controllers.maps.SetMapsEnabled(!enableHorizintal, MapType.Joystick, rewiredCategory, (int)Layouts.Switch_Horizonatl);
        player.controllers.maps.SetMapsEnabled(enableHorizintal, MapType.Joystick, rewiredCategory, (int)Layouts.Default);
        player.controllers.maps.SetMapsEnabled(!enableVertical, MapType.Joystick, rewiredCategory, (int)Layouts.Switch_Vertical);
    }
}
