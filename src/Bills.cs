using UnityEngine;

/// <summary>
/// A wallet bill made from code: it gives itself a sprite, a collider and the "Bills" tag.
/// </summary>
public class Bills : MonoBehaviour
{
    private const int TOUCH_SORTING_ORDER = 100;

    private SpriteRenderer spriteRenderer;
    private BoxCollider2D boxCollider;
    private int id;

    private void Awake()
    {
        spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        boxCollider = gameObject.AddComponent<BoxCollider2D>();
        gameObject.tag = "Bills";
    }

    public SpriteRenderer getSpriteRenderer()
    {
        return spriteRenderer;
    }

    public void setID(int id)
    {
        this.id = id;
    }

    public int getID()
    {
        return id;
    }

    /// <summary>
    /// Lifts the bill above the others while it is dragged.
    /// </summary>
    public void touch()
    {
        spriteRenderer.sortingOrder = TOUCH_SORTING_ORDER;
    }

    public void updateColliderSize()
    {
        boxCollider.size = spriteRenderer.sprite.bounds.size;
    }
}
