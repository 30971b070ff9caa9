/*
 * Draws a polyline in UI space as a strip of quads of constant width, with a texture V coordinate
 * that grows with distance along the line. OnPopulateMesh recomputes the point normals, builds one
 * quad per segment and records the final V in m_maxV. GetModifiedMaterial then sets the shader's
 * _RevealV to that value times the reveal percentage, so changing the percentage rebuilds only the
 * material. GetPositionOnLine maps a fraction of the line's length to a point on it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasRenderer))]
public class UIMapLineRenderer : MaskableGraphic, IMaterialModifier
{
    public Texture m_Texture;
    /// <summary>
    /// Half-width: each side of the strip is offset from the line by the normal times this value.
    /// </summary>
    public float m_width;
    /// <summary>
    /// Scales segment length into V; e.g. 0.01 makes a 250-unit segment span V 0 to 2.5.
    /// </summary>
    public float m_vScale;
    /// <summary>
    /// Total V of the most recently built mesh, read by GetModifiedMaterial.
    /// </summary>
    protected float m_maxV = 0.0f;

    protected List<Vector2> m_points = new List<Vector2>();
    protected List<Vector2> m_normals = new List<Vector2>();

    /// <summary>
    /// Fraction of m_maxV passed to the shader as _RevealV.
    /// </summary>
    protected float m_revealPercentage = 0.5f;

    public override Texture mainTexture
    {
        get
        {
            // Falls back to the UI white texture when none is assigned.
            return m_Texture == null ? s_WhiteTexture : m_Texture;
        }
    }

    public Texture texture
    {
        get
        {
            return m_Texture;
        }
        set
        {
            // The same texture: skips marking the mesh and material dirty.
            if (m_Texture == value)
            {
                return;
            }
            m_Texture = value;
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }

    public List<Vector2> points
    {
        get
        {
            return m_points;
        }
        // Stores the given list itself; later edits to it don't mark the graphic dirty, only this
        // setter does.
        set
        {
            m_points = value;
            SetVerticesDirty();
            SetMaterialDirty();
        }
    }

    protected override void Start()
    {
        base.Start();
        // Gives an empty line a default 250-unit horizontal segment so there is something to draw.
        if (m_points.Count <= 0)
        {
            m_points.Add( new Vector2( 0, 0 ) );
            m_points.Add( new Vector2( 250, 0 ) );
        }

    }

    /// <summary>
    /// Arc-length lookup: sums all segment lengths, then finds the segment holding percent of that
    /// total and lerps within it. E.g. points (0,0), (100,0), (100,100) with percent 0.75: total
    /// 200, target 150, the second segment spans 100 to 200, t is 0.5, result (100,50). A target
    /// past the end or below zero matches no segment and returns the last point; with no points it
    /// returns zero.
    /// </summary>
    public Vector2 GetPositionOnLine(float percent)
    {
        int total = m_points.Count;
        
        // Calc total distance
        float totalDist = 0.0f;
        for(int i=1; i<total; ++i)
        {
            Vector2 start = m_points[i-1];
            Vector2 end = m_points[i];
            totalDist += (end-start).magnitude;
        }

        float targetDist = (percent)*totalDist;

        // Walk distance until we find the line section to pull from
        float distSinceStart = 0.0f;
        for(int i=1; i<total; ++i)
        {
            Vector2 start = m_points[i-1];
            Vector2 end = m_points[i];

            float prevDist = distSinceStart;
            distSinceStart += (end-start).magnitude;

            if( targetDist >= prevDist && targetDist <= distSinceStart)
            {
                // Figure out the position
                float t = (targetDist-prevDist)/(distSinceStart-prevDist);
                return Vector2.Lerp(start, end, t);
            }
        }
        if(m_points.Count > 0)
        {
            return m_points[m_points.Count-1];
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Writes the reveal V whenever the material is rebuilt, using m_maxV from the latest mesh
    /// build.
    /// </summary>
    public override Material GetModifiedMaterial(Material baseMaterial)
    {
        baseMaterial.SetFloat( "_RevealV", m_maxV*m_revealPercentage );
        return baseMaterial;
    }

    public void SetRevealPercentage(float percent)
    {
        if( percent != m_revealPercentage )
        {
            m_revealPercentage = percent;
            // Only the shader value changes, so the vertices are not rebuilt.
            SetMaterialDirty();
        }
    }

    /// <summary>
    /// One normal per point: the perpendicular of the sum of the incoming and outgoing unit
    /// directions. At either end, clamping makes one direction zero, so the normal is perpendicular
    /// to the single segment there. The list stays empty with fewer than two points.
    /// </summary>
    private void CalcNormals()
    {
        // Calculate the normals ONCE
        m_normals.Clear();
        if(m_points.Count > 1)
        {
            int total = m_points.Count;

            for( int i=0; i<total; ++i )
            {
                int prevIndex = Mathf.Clamp( i-1, 0, total-1 );
                int nextIndex = Mathf.Clamp( i+1, 0, total-1 );

                Vector2 line0 = m_points[i] - m_points[prevIndex];
                Vector2 line1 = m_points[nextIndex] - m_points[i];

                if( line0.SqrMagnitude() > 0 )
                    line0.Normalize();

                if( line1.SqrMagnitude() > 0 )
                    line1.Normalize();

                Vector2 avgLine = line0 + line1;
                avgLine.Normalize();

                // Rotates the averaged direction 90 degrees counter-clockwise.
                Vector2 normal = new Vector2( -avgLine.y, avgLine.x );

                // This is a weird hack to fix normals on path that curve back onto itself, causes the line to thin out
                // We basically scale the normals based on the dot product with the averaged line
                if( i>0 && i<(m_points.Count-1) )
                {
                    // At a right-angle corner the dot is about 0.707, so the normal grows to about
                    // 1.414 and the strip keeps its width across the corner; a dot of zero or less
                    // leaves the normal unscaled.
                    float dot0_avg = Vector2.Dot( line0, avgLine );
                    if( dot0_avg > 0 )
                    {
                        normal *= 1.0f/dot0_avg;
                    }
                }

                m_normals.Add( normal );
            }
        }
    }
   
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // IF ACTIVE
        if (!IsActive())
        {
            // An inactive graphic skips the rebuild entirely.
            return;
        }

        // Every vertex gets plain white.
        Color32 color32 = Color.white;

        vh.Clear();

        if(m_points.Count > 1)
        {
            // Normals are recomputed on every rebuild, since the points may have changed.
            CalcNormals();

            int totalPoints = m_points.Count;
            int indices = 0;
            float accumDist = 0.0f;

            for(int i=1; i<totalPoints; ++i)
            {
                Vector2 start = m_points[i-1];
                Vector2 end = m_points[i];

                // Neighbouring quads use the same scaled normal at their shared point, so their
                // edges meet.
                Vector2 startNormal = m_normals[i-1]*m_width;
                Vector2 endNormal = m_normals[i]*m_width;

                float newAccumDist = accumDist + (end-start).magnitude*m_vScale;
                
                UIVertex vert0 = UIVertex.simpleVert;

                UIVertex vert1 = UIVertex.simpleVert;
                
                UIVertex vert2 = UIVertex.simpleVert;

                UIVertex vert3 = UIVertex.simpleVert;

                // Corners in order: start and end on the + normal side, then end and start on the
                // other side.
                vert0.position = start + startNormal;
                vert1.position = end + endNormal;
                vert2.position = end - endNormal;
                vert3.position = start - startNormal;

                // U runs across the strip: 0 on the + normal side, 1 on the other.
                vert0.uv0.x = 0;
                vert1.uv0.x = 0;
                vert2.uv0.x = 1;
                vert3.uv0.x = 1;
            
                // V is the distance along the line so far, scaled by m_vScale.
                vert0.uv0.y = accumDist;
                vert1.uv0.y = newAccumDist;
                vert2.uv0.y = newAccumDist;
                vert3.uv0.y = accumDist;
            
                vert0.color = color32;
                vert1.color = color32;
                vert2.color = color32;
                vert3.color = color32;

                vh.AddVert( vert0 );
                vh.AddVert( vert1 );
                vh.AddVert( vert2 );
                vh.AddVert( vert3 );

                // Two triangles per quad from the four vertices just added; vertices are not
                // shared between segments, hence the step of 4.
                vh.AddTriangle( indices, indices+1, indices+2 );
                vh.AddTriangle( indices, indices+2, indices+3 );
                indices += 4;

                accumDist = newAccumDist;
            }

            // The final V is kept so the reveal value can be a fraction of the whole line.
            m_maxV = accumDist;
        }
        
    }
}
