using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI {
/// <summary>
/// Mesh effect that adds an animated directional sheen.
/// </summary>
[AddComponentMenu("UI/Effects/PTImageSheen", 14)]
public class PTImageSheen : BaseMeshEffect
{
    float m_scroll = 0.0f;

    ///<summary>
    /// The speed of the sheen
    ///</summary>
    public float m_speed = 1.5f;

    ///<summary>
    /// The delay between the sheen running.
    ///</summary>
    public float m_delay = 3.0f;
    
    // m_Verts is stored as an instance member to avoid reallocations every frame.			
    List<UIVertex> m_verts = new List<UIVertex>();

    protected PTImageSheen()
    {}

    void Update ()
    {
        // Marks the mesh dirty every frame so ModifyMesh reruns and the sheen colours follow
        // m_scroll.
        graphic.SetVerticesDirty();
        m_scroll += RealTime.deltaTime * m_speed;

        // One cycle is one unit of sweep plus m_delay of rest; with defaults 4.0 units, reached
        // after about 2.7 seconds at speed 1.5.
        float totaltime = 1.0f + m_delay;

        if(m_scroll > totaltime)
        {
            // Subtracting keeps the overshoot so the cycle length stays even across frames.
            m_scroll -= totaltime; 
        }   
    }


    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
            return;

        vh.GetUIVertexStream(m_verts);
        ModifyVertices(m_verts);                        
        
        vh.Clear();
        vh.AddUIVertexTriangleStream(m_verts);
    }

        

    /// <summary>
    /// Modifies the mesh.
    /// </summary>
    public void ModifyVertices(List<UIVertex> verts)
    {
        // move falls from 1 to 0 during the first unit of each cycle and stays at 0 during the
        // delay.
        float move = Mathf.Clamp(1.0f - m_scroll, 0.0f, 1.0f);
        
        for (int i = 0; i < verts.Count; ++i)
        {
            UIVertex vert = verts[i];

            Color c = vert.color;

            float x = 0.0f;
            float y = 0.0f;

            // Positions in the stream stand for quad corners, so only the first six vertices of
            // the triangle stream get x or y set to 1.
            if(i == 2 || i == 3 || i == 4)
                x = 1.0f;

            if(i == 1 || i == 2 || i == 3)
                y = 1.0f;

            // Red carries a horizontal ramp plus the sweep offset, scaled into 0 to 0.375; green
            // carries the vertical coordinate.
            c.r = (x * 0.5f + move) * 0.25f;
            c.g = y;
                        
            vert.color = c;

            verts[i] = vert;
        }
        
    }
}
}
