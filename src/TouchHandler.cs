/*
 * Reads touches each frame, converts them to world points with the main camera and dispatches them
 * by phase through two channels. One channel is C# events, which many subscribers can join; the
 * other is one-slot callbacks set with the onTouch methods. Only finger 0 is handled unless
 * multitouch is set, and in the macOS and Windows editors the left mouse button is fed in as
 * finger 10. Moved and Stationary both also count as pressed.
 */
using UnityEngine;

public class TouchHandler: MonoBehaviour
{

	public delegate void TouchEventCallback(int touchFingerId,Vector2 touchPosition);

	public static TouchHandler instance = null;

	public event System.Action<int, Vector2> touchBegan;
	public event System.Action<int, Vector2> touchStationary;
	public event System.Action<int, Vector2> touchMoved;
	public event System.Action<int, Vector2> touchEnded;
	public event System.Action<int, Vector2> touchPressed;

	protected TouchEventCallback touchBeganCallback;
	protected TouchEventCallback touchStationaryCallback;
	protected TouchEventCallback touchMovedCallback;
	protected TouchEventCallback touchEndedCallback;
	protected TouchEventCallback touchPressedCallback;

	private Vector3 lastTouchPosition;

	private bool active = true;

	public bool multitouch;

	/// <summary>
	/// Builds the shared "[TouchHandler]" object once and assigns it to instance.
	/// </summary>
	public static void Init()
	{
		// Unity's overloaded == treats a destroyed handler as null, so a handler lost with its
		// scene is rebuilt on the next Init.
		if (instance == null) {
			GameObject prefab = new GameObject ();
			prefab.name = "[TouchHandler]";
			instance = prefab.AddComponent<TouchHandler>();
		}
	}

	void Awake()
	{
	}

	void Update()
	{

		if (!active){
			return;
		}

		foreach (Touch touch in Input.touches) {

			if(touch.fingerId == 0 || multitouch){
				// The Vector3 world point is narrowed to Vector2 here, dropping z.
				HandleTouch(touch.fingerId, Camera.main.ScreenToWorldPoint(touch.position), touch.phase);
			}
		}

		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
			if (Input.GetMouseButtonDown (0)) {
				// On the press frame GetMouseButton is also true, so Began is followed in the same
				// frame by Moved or Stationary.
				HandleTouch (10, Camera.main.ScreenToWorldPoint (Input.mousePosition), TouchPhase.Began);
			}

			if (Input.GetMouseButton (0)) {

				// Moved means the world point changed since the last recorded move; otherwise the
				// touch counts as Stationary.
				if (lastTouchPosition != Camera.main.ScreenToWorldPoint (Input.mousePosition)) {

					lastTouchPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);

					HandleTouch (10, lastTouchPosition, TouchPhase.Moved);

				} else {

					HandleTouch (10, lastTouchPosition, TouchPhase.Stationary);
				}
			}

			if (Input.GetMouseButtonUp (0)) {
				HandleTouch (10, Camera.main.ScreenToWorldPoint (Input.mousePosition), TouchPhase.Ended);
			}
		}

	}

	private void HandleTouch(int touchFingerId, Vector2 touchPosition, TouchPhase touchPhase)
	{
		switch (touchPhase)
		{
			// For Began, the event fires before the callback. For Stationary and Moved, the
			// touchPressed event goes first and the pressed callback last.
			case TouchPhase.Began:

			if (touchBeganCallback != null) {
				touchBeganCallback.Invoke (touchFingerId, touchPosition);
			}

			if (touchBegan != null) {
				touchBegan(touchFingerId, touchPosition);
			}

			break;

			case TouchPhase.Stationary:

			if(touchPressed != null){
				touchPressed(touchFingerId, touchPosition);
			}

			if (touchStationary != null) {
				touchStationary(touchFingerId, touchPosition);
			}

			if (touchStationaryCallback != null) {
				touchStationaryCallback(touchFingerId, touchPosition);
			}

			if (touchPressedCallback != null) {
				touchPressedCallback (touchFingerId, touchPosition);
			}

			break;

			case TouchPhase.Moved:

			if(touchPressed != null){
				touchPressed(touchFingerId, touchPosition);
			}

			if (touchMoved != null) {
				touchMoved(touchFingerId, touchPosition);
			}

			if (touchMovedCallback != null) {
				touchMovedCallback (touchFingerId, touchPosition);
			}

			if (touchPressedCallback != null) {
				touchPressedCallback (touchFingerId, touchPosition);
			}

			break;

			case TouchPhase.Ended:

			if(touchEnded != null){
				touchEnded(touchFingerId, touchPosition);
			}

			if (touchEndedCallback != null) {
				touchEndedCallback (touchFingerId, touchPosition);
			}

			break;

			// Canceled touches raise nothing, so no ended notification follows them.
			case TouchPhase.Canceled:
			break;
		}
	}

	/// <summary>
	/// Pauses or resumes dispatch in Update, while the GameObject stays active.
	/// </summary>
	public void SetActive(bool active = true)
	{
		this.active = active;
	}

	/// <summary>
	/// Each onTouch setter replaces the previous callback, and passing null clears it.
	/// </summary>
	public void onTouchBegan(TouchEventCallback touchBeganCallback)
	{
		this.touchBeganCallback = touchBeganCallback;
	}

	public void onTouchStationary(TouchEventCallback touchStationaryCallback)
	{
		this.touchStationaryCallback = touchStationaryCallback;
	}

	public void onTouchMoved(TouchEventCallback touchMovedCallback)
	{
		this.touchMovedCallback = touchMovedCallback;
	}

	public void onTouchEnded(TouchEventCallback touchEndedCallback)
	{
		this.touchEndedCallback = touchEndedCallback;
	}

	public void onTouchPressed(TouchEventCallback touchPressedCallback)
	{
		this.touchPressedCallback = touchPressedCallback;
	}
}
