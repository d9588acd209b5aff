/*
 * Extension method that moves an object to one renderer width beyond the right edge of the main
 * camera's view, keeping its y and z.
 */
using UnityEngine;

public static class TakeOutGameObject
{
    public static void Right(this GameObject gameObject)
    {
        Vector3 tmpPosition = gameObject.transform.position;
        Renderer renderer = gameObject.GetComponent<Renderer>();
        float width = renderer.bounds.size.x;

        tmpPosition.x = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)).x + width;

        gameObject.transform.position = tmpPosition;
    }
}
