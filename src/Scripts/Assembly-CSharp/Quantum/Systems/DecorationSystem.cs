/*
 * Scrolls clouds horizontally and wraps each one to the opposite side once it fully leaves the
 * camera's maximum horizontal extent, using a 5-unit margin beyond each half-width. The extent is
 * mirrored around x = 0.
 */
using Quantum;
using UnityEngine;

public static class DecorationSystem {

  public static void UpdateClouds(LocalComponents localComponents, float deltaTime) {
    float xRightBound = Game.Assets.DefaultCamerSetting.MaxBounds.Extents.x;
    Vector3 delta = new Vector3(deltaTime, 0, 0);

    Cloud[] cloudComponents = localComponents.CloudComponents;
    if (cloudComponents.Length > 0) {
      
      // Only the first cloud's Transform is checked for null.
      if (cloudComponents[0].Transform != null) {
        for (int i = 0; i < cloudComponents.Length; i++) {
          Cloud component = cloudComponents[i];
          if (component.Speed >= 0) {
            // Example: bound 20 and half-width 3 mean a right-moving cloud at x 28.1 (left edge
            // past 20 by the margin) jumps to -28, fully off the left side.
            if (component.Transform.position.x - component.HalfWidth - 5 > xRightBound) {
              Vector3 newPos = component.Transform.position;
              newPos.x = -xRightBound - component.HalfWidth - 5;
              component.Transform.position = newPos;
            }
          }
          else {
            if (component.Transform.position.x + component.HalfWidth + 5 < -xRightBound) {
              Vector3 newPos = component.Transform.position;
              newPos.x = xRightBound + component.HalfWidth + 5;
              component.Transform.position = newPos;
            }
          }
          
          component.Transform.position += delta * component.Speed;
        }
      }
    }
  }
}
