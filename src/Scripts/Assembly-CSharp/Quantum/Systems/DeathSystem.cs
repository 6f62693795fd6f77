/*
 * Mirrors simulation death state and destruction pieces onto each player's view objects.
 * ApplyDeathState keeps a locally applied state and replays each step between it and the
 * simulation state, so visual changes still happen in order when several states pass between
 * updates. ApplyDeathPieces positions each piece's view by removing its stored root offset.
 */
using System.Collections.Generic;
using Photon.Deterministic;
using Quantum;
using Quantum.Retimed.Util;
using UnityEngine;

public static class DeathSystem {

  public static unsafe void ApplyDeathState(Frame f, LocalComponents localComponents) {
    PlayerIterator it = f.GetAllPlayers();
    while (it.Next()) {
      Player* player = it.Current;
      PlayerDeath death = player->PlayerDeath;
      LocalPlayerDeath localDeath = localComponents.GetLocalPlayerDeath(player->EntityRef);
      PlayerInstance instance = localComponents.GetPlayerInstance(player->EntityRef);
      if (death.State != localDeath.ApplyedState) {
        DeathState go = localDeath.ApplyedState;
        DeathState target = death.State;
        
        // Walks forward through the states as integers 0 to 5, wrapping after the last. States not
        // handled in the switch change nothing.
        while (go != target) {
          go = (DeathState)(((int)go + 1) % 6);
          switch (go) {
            case DeathState.BornTwo:
            case DeathState.BornOne:
              instance.Player.Root.gameObject.SetActive(false);
              instance.Player.Arrow.gameObject.SetActive(false);
              break;
            case DeathState.Retired: {
                // Tints all render parts grey with alpha 0x72 (114). The arrow and bullet sprites
                // get the same 114/255 alpha, and the player is shown again.
                MeshRenderer[] meshes = instance.Character.RenderParts;
                MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
                propertyBlock.SetColor("_Color", new Color32(0xa7, 0xa7, 0xa7, 0x72));
                for (int i = 0; i < meshes.Length; i++) {
                  meshes[i].SetPropertyBlock(propertyBlock);
                }

                instance.Player.ArrowSprite.SetAlpha(114f / 255f);
                List<SpriteRenderer> bullets = instance.Player.Bullets;
                for (int i = 0; i < bullets.Count; i++) {
                  bullets[i].SetAlpha(114f / 255f);
                }
                instance.Player.Root.gameObject.SetActive(true);
                instance.Player.Arrow.gameObject.SetActive(true);
                break;
              }
            // Restores the white tint and full alpha, undoing the Retired look.
            case DeathState.Alive: {
                MeshRenderer[] meshes = instance.Character.RenderParts;
                MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
                propertyBlock.SetColor("_Color", Color.white);
                for (int i = 0; i < meshes.Length; i++) {
                  meshes[i].SetPropertyBlock(propertyBlock);
                }

                instance.Player.ArrowSprite.SetAlpha(1);
                List<SpriteRenderer> bullets = instance.Player.Bullets;
                for (int i = 0; i < bullets.Count; i++) {
                  bullets[i].SetAlpha(1);
                }
                break;
              }
          }
        }

        // Recorded so the next frame only replays transitions after this state.
        localDeath.ApplyedState = death.State;
      }
    }
  }

  public static unsafe void ApplyDeathPieces(Frame f, LocalComponents localComponents) {
    DestructionPieceIterator it = f.GetAllDestructionPieces();
    while (it.Next()) {
      DestructionPiece* piece = it.Current;
      Component comp = localComponents.GetDestructionPieceReference(piece->EntityRef);

      // RootOffset stores the piece's position and rotation relative to its root. Rotating the
      // offset by the rotation gained since then and subtracting it yields the root pivot.
      // Example: offset (1,0) at rotation 0, with the piece at (0,1) turned π/2, gives a root at
      // (0,0).
      FP deltaRotation = piece->Transform2D.Rotation - piece->Fields.RootOffset.Rotation;
      FPVector2 offset = piece->Fields.RootOffset.Position;
      offset = offset.RadRotate(deltaRotation);

      comp.transform.position = (piece->Transform2D.Position - offset).ToUnityVector3();
      comp.transform.rotation = MathUtil.RotationFromRadAngle(deltaRotation.AsFloat);
    }
  }
}
