/*
 * Raises onTouched on a press over this object's collider and offTouched on the matching release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TouchGameObject : MonoBehaviour
{
	public bool throughUI;
	public UnityEvent onTouched;
	public UnityEvent offTouched;

	bool wasTouched;

	void OnMouseDown()
	{
		if(throughUI || !IsPointerOverUIObject())
		{
			onTouched.Invoke();

			wasTouched = true;
		}
	}

	/// <summary>
	/// Any EventSystem raycast hit at the mouse position counts, so a press over UI is ignored
	/// unless throughUI is set.
	/// </summary>
	private bool IsPointerOverUIObject()
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);

		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		List<RaycastResult> results = new List<RaycastResult>();

		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

		return results.Count > 0;
	}

	void OnMouseUp()
	{
		// wasTouched pairs each offTouched with a handled press, so a press ignored because of UI
		// raises neither event.
		if(wasTouched)
		{
			offTouched.Invoke();

			wasTouched = false;
		}
	}
}
