using UnityEngine;
using DG.Tweening;

/// <summary>
/// A bought clothe on the table: a tap reports its id, and reset takes it back to its place.
/// </summary>
public class TableClothe : MonoBehaviour
{
    public delegate void TouchCallback(int id, TableClothe tableClothe);

    private TouchCallback onTouchCallback;
    private int id;
    private Vector3 originPosition;

    public void setOnTouchCallback(TouchCallback onTouchCallback)
    {
        this.onTouchCallback = onTouchCallback;
    }

    public void setID(int id)
    {
        this.id = id;
    }

    public void setOriginPosition(Vector3 originPosition)
    {
        this.originPosition = originPosition;
    }

    private void OnMouseDown()
    {
        if (onTouchCallback != null)
        {
            onTouchCallback(id, this);
        }
    }

    public void reset()
    {
        transform.DOMove(originPosition, 0.45f);
    }
}
