using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Keeps one child of a ScrollRect's content centred and enlarged. Awake records each child's
/// starting scale by child index and registers with the TouchHandler on the same GameObject. While
/// a touch moves, the child nearest the viewport centre is zoomed; when the touch ends, the content
/// is also tweened so that child sits at the centre.
/// </summary>
public class ScrollZoom : MonoBehaviour {
	public enum ScrollType
	{	
		X,
		Y,
		ANY
	}

	public ScrollType scrollType;
	ScrollRect scrollRect;
	RectTransform maskTransform;
	RectTransform content;

	TouchHandler touchHandler;
	Vector3 contentOldPosition;

	Vector3[] panelSizes;

	[Header("Zoom Values")]
	public float zoomSize;
	public float zoomTime;

	float animTime = 0.15f;

	void Awake () {
		scrollRect = gameObject.GetComponent<ScrollRect>();
		maskTransform = gameObject.GetComponent<RectTransform>();
		content = scrollRect.content;

		contentOldPosition = content.position;

		touchHandler = gameObject.GetComponent<TouchHandler> ();

		// These setters hold one callback each, replacing whatever was registered before on that
		// TouchHandler.
		touchHandler.onTouchEnded (touchEnded);
		touchHandler.onTouchMoved (touchMoved);

		// panelSizes is matched to children by index, so children must not be added or reordered
		// after Awake.
		panelSizes = new Vector3[content.transform.childCount];

		int i = 0;

		foreach (Transform child in content.transform) {

			panelSizes[i++] = child.localScale;
		}

		defaultPosition ();
	}

	void defaultPosition() {
		
		RectTransform closeItem = getCloseItem ();

		CenterOnItem (closeItem);
		zoomOnItem (closeItem, zoomSize);
	}

	void touchEnded(int touchFingerId, Vector2 touchPosition)
	{
		RectTransform closeItem = getCloseItem ();

		CenterOnItem (closeItem);
		zoomOnItem (closeItem, zoomSize);
	}

	void touchMoved(int touchFingerId, Vector2 touchPosition)
	{
		RectTransform closeItem = getCloseItem ();

		zoomOnItem (closeItem, zoomSize);
	}

	RectTransform getCloseItem()
	{
		RectTransform itemRect;
		RectTransform closeItem = null;

		Vector3 viewportCenter = maskTransform.position  + (Vector3)maskTransform.rect.center;

		float distance = 0f;
		float lowestDistance = 0f;

		foreach (Transform child in content.transform) {

			itemRect = child.gameObject.GetComponent<RectTransform> ();

			distance = Vector3.Distance (itemRect.position, viewportCenter);

			// Strict less-than keeps the earliest child when distances tie.
			if (closeItem == null || distance < lowestDistance) {

				closeItem = itemRect;

				lowestDistance = distance;
			}
		}

		return closeItem;
	}

	void CenterOnItem(RectTransform target)
	{
		Vector3 viewportCenter = maskTransform.position  + (Vector3)maskTransform.rect.center;

		Vector3 targetCenter = target.position;

		// Example: viewport centre (0,0), target at (300,50) and content at (100,0) give offset
		// (-300,-50) and new content (-200,-50). With ScrollType.X, y is kept, giving (-200,0).
		Vector3 offset = viewportCenter - targetCenter;

		offset.z = 0;

		Vector3 newPosition = content.position + offset;

		if (scrollType == ScrollType.Y) {
			newPosition.x = content.position.x;
		}

		if (scrollType == ScrollType.X) {
			newPosition.y = content.position.y;
		}

		if (animTime == 0) {

			content.position = newPosition;

		} else {
			// animTime is 0.15, so this branch runs and the content moves over that time.
			DG.Tweening.DOTween.To (()=>content.position, delegate(Vector3 x){ content.position = x; }, newPosition, animTime);	
		}
	}

	void zoomOnItem(RectTransform target, float scale){
		RectTransform itemRect;

		int i = 0;

		foreach (Transform child in content.transform) {

			itemRect = child.gameObject.GetComponent<RectTransform> ();

			if (target == itemRect) {
				// Scaling from the stored size, not the current one, keeps repeated zooms from
				// compounding.
				child.DOScale (panelSizes [i] * scale, zoomTime);
			} else {
				child.DOScale (panelSizes [i], zoomTime);
			}

			i++;
		}
	}

	public void forceToCenterOnItem(GameObject target)	{
		RectTransform target_RectTransform = target.GetComponent<RectTransform> ();

		CenterOnItem (target_RectTransform);
		zoomOnItem (target_RectTransform, zoomSize);		
	}
}
