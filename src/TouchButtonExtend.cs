/*
 * Turns presses into three events: onPressBegan when a press starts, onPressEnded when it ends,
 * and onPressed every frame while it is held. UI pointer input drives the pressed flag, and
 * collider mouse input drives istouching separately. Update fires onPressed once for each flag
 * that is set. A pointer leaving the object ends the press the same way a release does, and the
 * pressed check stops onPressEnded from firing twice.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchButtonExtend : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{

    // Track touch state.
    [HideInInspector]
    public bool pressed;
    [HideInInspector]
    public bool istouching;

    public UnityEvent onPressed;
    public UnityEvent onPressBegan;
    public UnityEvent onPressEnded;

    // Functions to override IPointerDown etc.
    void OnMouseDown()
    {

        // OnMouseDown and OnMouseUp are Unity's collider mouse messages, not part of the IPointer
        // interfaces.
        istouching = true;
        onPressBegan.Invoke();

    }
    void OnMouseUp()
    {

        istouching = false;
        onPressEnded.Invoke();
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        onPressBegan.Invoke();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {

    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (pressed)
        {
            pressed = false;
            onPressEnded.Invoke();
        }

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pressed)
        {
            pressed = false;
            onPressEnded.Invoke();
        }
    }

    public void Update()
    {
        if (pressed)
        {
            onPressed.Invoke();
        }
        if (istouching)
        {
            onPressed.Invoke();
        }
    }
}
