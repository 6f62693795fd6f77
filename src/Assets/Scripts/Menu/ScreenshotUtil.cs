/*
 * Renders a camera into an offscreen RenderTexture and copies the pixels into a Texture2D, which
 * TakeScreenshot then writes out as a PNG file. GetScreenshotTexture reuses the caller's textures
 * through ref parameters and recreates them only when they are missing or sized differently;
 * TakeScreenshot makes throwaway ones and destroys both after encoding.
 */
using System.IO;
using UnityEngine;

public static class ScreenshotUtil {
  public static void GetScreenshotTexture(ref Texture2D texture, ref RenderTexture renderTexture, int width, int height, Camera camera) {
    if (texture == null || texture.width != width || texture.height != height) {
      Object.Destroy(texture);
      texture = new Texture2D(width, height);
    }
    if (renderTexture == null || renderTexture.width != width || renderTexture.height != height) {
      Object.Destroy(renderTexture);
      renderTexture = new RenderTexture(width, height, 24);
    }

    // The camera target and active RenderTexture are saved here and restored at the end, so the
    // camera goes back to its usual output.
    var previousTarget = camera.targetTexture;
    var previousActive = RenderTexture.active;
    camera.targetTexture = renderTexture;
    camera.Render();
    // ReadPixels copies from RenderTexture.active, so it has to point at the rendered texture
    // before the read.
    RenderTexture.active = renderTexture;
    texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
    texture.Apply();
    camera.targetTexture = previousTarget;
    RenderTexture.active = previousActive;
  }

  public static void TakeScreenshot(string path, int width, int height, Camera camera) {
    Texture2D texture = null;
    RenderTexture renderTexture = null;
    GetScreenshotTexture(ref texture, ref renderTexture, width, height, camera);
    File.WriteAllBytes(path, texture.EncodeToPNG());
    Object.Destroy(texture);
    Object.Destroy(renderTexture);
  }
}
