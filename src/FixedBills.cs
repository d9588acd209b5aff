using UnityEngine;

/// <summary>
/// A bill in the cash box's drawer: it can be lifted while the box is open and goes back to its
/// place when freed.
/// </summary>
public class FixedBills : MonoBehaviour
{
    private const int TOUCH_SORTING_ORDER = 100;

    private SpriteRenderer spriteRenderer;
    private Vector3 originLocalPosition;
    private int originSortingOrder;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        originLocalPosition = transform.localPosition;
        originSortingOrder = spriteRenderer.sortingOrder;
    }

    public void touch()
    {
        spriteRenderer.sortingOrder = TOUCH_SORTING_ORDER;
    }

    public void free()
    {
        transform.localPosition = originLocalPosition;
        spriteRenderer.sortingOrder = originSortingOrder;
    }
}
