/*
 * Reapplies each player's color and sub-skin to its Unity visuals when the simulation's IDs differ
 * from those last applied: bullet sprites, quick-chat bubbles, the aim arrow and crosshair tints,
 * and the Spine skin. The applied IDs are then stored in the local player skin record, so the work
 * runs once per change.
 */
using MS.ECS;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.JSON;
using Quantum.Retimed.Util;
using UnityEngine;

public static class TeamSystem
{
    public static unsafe void ApplyPlayerSkins(Frame f, LocalComponents localComponents)
    {
        var playerIterator = f.GetAllPlayers();

        while (playerIterator.Next())
        {
            var playerEntity = playerIterator.Current;
            var playerSkin = playerEntity->PlayerSkin;
            var localPlayerSkin = localComponents.GetLocalPlayerSkin(playerEntity->EntityRef);

            if (playerSkin.ColorID != localPlayerSkin.AppliedColorSkinID || playerSkin.SubSkinID != localPlayerSkin.AppliedSubSkinID)
            {
                var playerSkinRefs = playerSkin.GetReferences();
                var player = localComponents.GetPlayerInstance(playerEntity->EntityRef);
                var quickChats = localComponents.GetLocalQuickChat(playerEntity->EntityRef);
                var character = player.Character;
                
                foreach (var bullet in player.Player.Bullets)
                    bullet.sprite = playerSkinRefs.Color.Bullet;

                for (var chatIndex = 0; chatIndex < quickChats.QuickChats.Length; chatIndex++)
                {
                    var quickChat = quickChats.QuickChats[chatIndex];
                    quickChat.Color = playerSkinRefs.Color.Color;
                    // Each quick chat takes the new color and is hidden.
                    quickChat.Root.SetActive(false);
                }

                player.Player.ArrowSprite.color = playerSkinRefs.Color.Color;
                player.Player.MouseCrossSprite.color = playerSkinRefs.Color.Color;

                // The skin name joins the base prefix and the sub-skin postfix with an underscore,
                // so A and B give A_B.
                var skinName = playerSkinRefs.BaseSkin.SkinPrefix + '_' + playerSkinRefs.Subskin.SkinPostfix;
                character.SkeletonAnimation.skeleton.SetSkin(skinName);

                localPlayerSkin.AppliedSubSkinID     = playerSkin.SubSkinID;
                localPlayerSkin.AppliedColorSkinID   = playerSkin.ColorID;
            }
        }
    }
}
