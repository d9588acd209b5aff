/*
 * Turns TouchHandler's shared touch events into per-object UnityEvents for a GameObject with a 2D
 * collider. One finger is tracked at a time, with fingerId -1 meaning none. The finger is claimed
 * on a began hit and released when it slides off or lifts. onTouchClick fires only when it lifts
 * over the object.
 */
using UnityEngine;
using UnityEngine.Events;

public class TouchEvent: MonoBehaviour
{
	public UnityEvent onTouchBegan;
	public UnityEvent onTouchPressed;
	public UnityEvent onTouchEnded;
	public UnityEvent onTouchClick;

	RaycastHit2D raycastHit2D;

	int fingerId;

	bool pressed;
	
	void Start()
	{
		// Init creates the shared handler if needed, so instance is non-null before subscribing.
		TouchHandler.Init();

		TouchHandler.instance.touchBegan += touchBegan;
		TouchHandler.instance.touchPressed += touchPressed;
		TouchHandler.instance.touchEnded += touchEnded;

		fingerId = -1;
	}

	void touchBegan(int touchFingerId, Vector2 touchPosition)
	{
		if (fingerId != -1) {
			return;
		}

		// A zero direction makes the ray a point test at the touch's world position.
		raycastHit2D = Physics2D.Raycast(touchPosition, Vector2.zero);

		if(raycastHit2D && raycastHit2D.transform.gameObject == gameObject)
		{
			onTouchBegan.Invoke();
			fingerId = touchFingerId;
		}
	}

	void touchPressed(int touchFingerId, Vector2 touchPosition)
	{
		if (fingerId != touchFingerId) {
			return;
		}

		raycastHit2D = Physics2D.Raycast(touchPosition, Vector2.zero);

		if(raycastHit2D && raycastHit2D.transform.gameObject == gameObject)
		{
			onTouchPressed.Invoke();
		}
		else if (fingerId != -1) {
			onTouchEnded.Invoke();
			
			fingerId = -1;
		}
	}

	void touchEnded(int touchFingerId, Vector2 touchPosition)
	{
		if (fingerId != touchFingerId) {
			return;
		}

		raycastHit2D = Physics2D.Raycast(touchPosition, Vector2.zero);

		// Lifting outside the object ends the touch as sliding off does, without a click.
		if(raycastHit2D && raycastHit2D.transform.gameObject == gameObject)
		{
			onTouchEnded.Invoke();
			onTouchClick.Invoke();

			fingerId = -1;
		}
		else {
			onTouchEnded.Invoke();

			fingerId = -1;
		}
	}

	void OnDestroy()
	{
		// Unsubscribing stops the handler from calling into a destroyed component.
		TouchHandler.instance.touchBegan -= touchBegan;
		TouchHandler.instance.touchPressed -= touchPressed;
		TouchHandler.instance.touchEnded -= touchEnded;
	}
}
