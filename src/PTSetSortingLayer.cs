/*
 * Sets this object's Renderer to a sorting layer and order chosen in the inspector when Start
 * runs, in edit mode as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PTSetSortingLayer : MonoBehaviour
{
    public int m_sortingOrder;
    public string m_sortingLayerName = string.Empty;

    void Start()
    {
        this.ApplyLayer();
    }

    void ApplyLayer()
    {
        Renderer rend = this.GetComponent<Renderer>();

        if (rend != null)
        {
            // An empty name leaves the renderer's current layer as it is, but the sorting order is
            // still set.
            if (m_sortingLayerName != string.Empty)
            {
                rend.sortingLayerName = m_sortingLayerName;
            }
            rend.sortingOrder = m_sortingOrder;
        }
    }
}
