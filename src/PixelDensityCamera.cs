/*
 * Sets the orthographic camera size every frame, also in the editor, so that one world unit spans
 * pixelsToUnits pixels; a 1080 px tall screen at 100 gives a size of 5.4.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class PixelDensityCamera : MonoBehaviour
{
    private Camera camera;
    public float pixelsToUnits = 100f;

    private void Awake()
    {
        camera = GetComponent<Camera>();
    }

    private void Update()
    {
        camera.orthographicSize = (Screen.height / pixelsToUnits) / 2;
    }
}
