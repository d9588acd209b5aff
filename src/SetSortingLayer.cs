/*
 * Applies the configured sorting layer name and order to a renderer at Start, also in the editor,
 * falling back to this object's Renderer when none is assigned. SetLayer can be called again after
 * the fields change.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class SetSortingLayer : MonoBehaviour
{
    public Renderer MyRenderer;
    public string MySortingLayer;
    public int MySortingOrderInLayer;
    // Start is called before the first frame update
    void Start()
    {
        if(MyRenderer == null) MyRenderer = GetComponent<Renderer>();
            SetLayer();
    }

    public void SetLayer()
    {
        if(MyRenderer == null) MyRenderer = GetComponent<Renderer>();
            MyRenderer.sortingLayerName = MySortingLayer;
            MyRenderer.sortingOrder = MySortingOrderInLayer;
    }
}
