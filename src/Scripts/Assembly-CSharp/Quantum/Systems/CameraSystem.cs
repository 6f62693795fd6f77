/*
 * Moves the Unity camera and parallax backgrounds to match simulation camera state. A serialisable
 * CameraPosition pairs a position with an orthographic size, and its + operator shifts only the
 * position. Camera z is always forced to a fixed depth.
 */
using System;
using Quantum;
using UnityEngine;

[Serializable]
public struct CameraPosition {

  public Vector3 Position;
  public float OrthographicSize;

  public static CameraPosition operator +(CameraPosition a, Vector3 b) {
    a.Position = a.Position + b;
    return a;
  }
}

public static class CameraSystem {

  public const float CAMERA_Z_POSITION = -50;

  /// <summary>
  /// Reads the Unity camera into CameraPosition. This is the local struct, not
  /// Quantum.CameraPosition.
  /// </summary>
  public static CameraPosition GetCameraPosition(Camera camera) {
    return new CameraPosition() { Position = camera.transform.position, OrthographicSize = camera.orthographicSize };
  }

  public static void SetCameraPosition(Camera camera, CameraPosition position) {
    Vector3 newPosition = position.Position;
    newPosition.z = CAMERA_Z_POSITION;
    camera.transform.position = newPosition;
    camera.orthographicSize = position.OrthographicSize;
  }

  public static unsafe void UpdateBackgrounds(Frame f, LocalComponents localComponents, Camera camera) {
    LevelBackground[] backgroundComponents = localComponents.LevelBackgroundComponents;
    // Only the first entry's Target is checked for null before all entries are processed.
    if (backgroundComponents.Length > 0) {
      if (backgroundComponents[0].Target != null) {
        CameraPositionUnion cameraPosition = f.Global->CameraMovement.DefaultPosition;
        // Ratio of the current zoom to the simulation's default zoom. It scales both the offset
        // from the camera and the background size.
        float sizeMultiplier = camera.orthographicSize / cameraPosition.CameraPosition.OrthographicSize.AsFloat;
        for (int i = 0; i < backgroundComponents.Length; i++) {
          LevelBackground component = backgroundComponents[i];
          Vector3 delta = component.StartPosition - cameraPosition.CameraPosition.Position.ToUnityVector3();
          Vector3 newPosition = (camera.transform.position + delta * sizeMultiplier);
          newPosition.z = component.StartPosition.z;
          // Speed blends between staying at the start position (0) and following the camera fully
          // (1). Example: default size 5, current 10, start x 4, default camera x 0, camera x 1
          // and Speed 0.5 give a target of 9 and a result of 6.5.
          component.Target.position = Vector3.Lerp(component.StartPosition, newPosition, component.Speed);

          Vector3 newSize = component.StartScale * sizeMultiplier;
          component.Target.localScale = Vector3.Lerp(component.StartScale, newSize, component.Speed);
        }
      }
    }
  }
  
  public static void ApplyCameraPosition(CameraMovement cameraMovement, Camera camera, Vector3 shakeOffset) {
    Quantum.CameraPosition cameraPosition = cameraMovement.CurrentPosition.CameraPosition;
    // The shake offset is added after z is set, so any z in it changes camera depth.
    camera.transform.position = new Vector3(cameraPosition.Position.X.AsFloat, cameraPosition.Position.Y.AsFloat, CAMERA_Z_POSITION) + shakeOffset;
    camera.orthographicSize = cameraPosition.OrthographicSize.AsFloat;
  }
}
