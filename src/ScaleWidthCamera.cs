/*
 * Sizes the orthographic camera every frame, also in the editor, so the view always spans
 * targetWidth pixels across. For example, 640 on a 1080x1920 screen gives a height of 1138 and a
 * size of 5.69.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode()]
public class ScaleWidthCamera : MonoBehaviour
{
    int height;
    Camera camera;
    public int targetWidth = 640;
    public float pixelsToUnits = 100f;
    private void Awake()
    {
        camera = GetComponent<Camera>();
    }

    private void Update()
    {
        height = Mathf.RoundToInt((targetWidth / (float)Screen.width) * Screen.height);
        camera.orthographicSize = (height / pixelsToUnits) / 2;
    }

    public void setTargetWidth(int newTargetWidth, float duration)
    {
        // Tweens targetWidth over duration seconds, truncating each step to an int; Update picks
        // up each new value.
        DOTween.To(x => targetWidth = (int)x, targetWidth, newTargetWidth, duration);
    }
}
