/*
 * Keeps the camera's viewport at an 800:450 aspect, with black bars on the sides or top and
 * bottom, and publishes a matching UI scale factor. Awake caches the camera and sizes it once, and
 * Update resizes it only when the screen size changes.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraAspectRatio : MonoBehaviour {

    /// <summary>
    /// -1 can never equal a real screen size, so the first RescaleCamera call always runs.
    /// </summary>
    int _screenSizeX = -1;
    int _screenSizeY = -1;
    Camera _camera;

    void OnPreCull()
    {
        Rect wp = _camera.rect;
        Rect nr = new Rect(0, 0, 1, 1);

        _camera.rect = nr;
        // Clears the whole screen first, so the bar areas outside the viewport stay black.
        GL.Clear(true, true, Color.black);

        _camera.rect = wp;
    }

    void Awake()
    {
        _camera = GetComponent<Camera>();
        RescaleCamera();
    }

    void Update()
    {
        RescaleCamera();
    }

    void RescaleCamera() {

        if (Screen.width == _screenSizeX && Screen.height == _screenSizeY)
            return;

        float targetaspect = 800.0f / 450.0f;

        float windowaspect = (float)Screen.width / (float)Screen.height;

        float scaleheight = windowaspect / targetaspect;

        float scalewidth;

        // On a 1024x768 screen, scaleheight is 0.75, so the height becomes 0.75, y becomes 0.125,
        // and the scale is 768*0.75/450 = 1.28.
        if (scaleheight < 1.0f)
        {
            Rect rect = _camera.rect;

            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;

            _camera.rect = rect;

            scalewidth = ((float)Screen.height * scaleheight) / 450.0f;
        }
        else
        {
            // On a 2560x1080 screen, the width becomes 0.75, x becomes 0.125, and the scale is
            // 2560*0.75/800 = 2.4.
            float scalewidth2 = 1.0f / scaleheight;

            Rect rect = _camera.rect;

            rect.width = scalewidth2;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth2) / 2.0f;
            rect.y = 0;

            _camera.rect = rect;

            scalewidth = ((float)Screen.width * scalewidth2) / 800.0f;
        }

        OwnCanvasScaler.GlobalScaleFactor = scalewidth;

        _screenSizeX = Screen.width;
        _screenSizeY = Screen.height;
    }
}
