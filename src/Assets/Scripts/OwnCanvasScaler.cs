using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class OwnCanvasScaler : MonoBehaviour
{
    public static float GlobalScaleFactor = 1;

    public float ScaleFactor = 1;

    private Canvas _canvas;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
    }

    private void Update()
    {
        _canvas.scaleFactor = GlobalScaleFactor * ScaleFactor;
    }
}
