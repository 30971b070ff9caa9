/*
 * Builds a tube mesh that follows a tracked transform. A new ring is recorded when no ring exists
 * yet, or when the transform moves more than the square root of m_intersectionSqrDistance past the
 * last ring. Each ring stores the transform's world position and its up and right axes.
 * PushNewIntersectionToMesh adds the ring's vertices and the triangles that join it to the
 * previous ring. RebuildMesh then puts a fresh mesh on the filter, with UpdateUVs setting an alpha
 * in U so the newest rings show fully and older ones fade to zero. A side count change rebuilds
 * every stored ring, and clearing resets the tracked transform to its starting local position.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TubeTrail : MonoBehaviour
{
    [System.Serializable]
    struct TubeIntersectionData 
    {
        public Vector3 position;
        public Vector3 up;
        public Vector3 right;
    }

    [SerializeField] Transform m_frontOfTrailTransform;
    [SerializeField] Vector3   m_initialLocalPos;
    [SerializeField] int       m_sideCount = 6;
    [SerializeField] float     m_radius = 1.0f;
    /// <summary>
    /// Compared against a squared distance, so the default of 4 adds a ring every 2 units of
    /// travel.
    /// </summary>
    [SerializeField] float     m_intersectionSqrDistance = 4.0f;
    [SerializeField] int       m_tubeFullVisibleSegments = 5 ;
    [SerializeField] int       m_tubeFadingOutSegments = 1 ;
    [SerializeField] MeshRenderer m_meshRenderer;
    [SerializeField] MeshFilter m_meshFilter;

    /// <summary>
    /// Side count the current vertex and triangle lists were built with, so Update can detect an
    /// inspector change to m_sideCount.
    /// </summary>
    int m_sideCountInternal;

    /// <summary>
    /// One entry per ring; the vertex, normal and UV lists hold m_sideCountInternal entries per
    /// ring, with ring k starting at k times that count.
    /// </summary>
    List<TubeIntersectionData> m_intersectionWorldSpace = new List<TubeIntersectionData>();
    List<Vector3>  m_verts = new List<Vector3>();
    List<Vector3>  m_normals = new List<Vector3>();
    List<int>      m_tris = new List<int>();
    List<Vector2>  m_uvs = new List<Vector2>();
    Mesh           m_mesh;

    /// <summary>
    /// Inspector toggles that Update acts on once and then resets to false.
    /// </summary>
    public bool AddIntersection;
    public bool ClearIntersections;

    // Use this for initialization
    void Start()
    {
        m_sideCountInternal = m_sideCount;
    }
    
    // Update is called once per frame
    void Update()
    {
        if (m_frontOfTrailTransform != null && m_meshRenderer != null && m_meshFilter != null)
        {
            // With no rings yet, the first ring is placed at the transform's current position.
            if (m_intersectionWorldSpace.Count == 0)
            {
                AddIntersection = true;
            }
            else 
            {
                if ( (m_frontOfTrailTransform.position - m_intersectionWorldSpace[m_intersectionWorldSpace.Count - 1].position).sqrMagnitude> m_intersectionSqrDistance)
                    AddIntersection = true;
            }
        

            if (m_intersectionWorldSpace == null || m_intersectionWorldSpace.Count == 0)
            {
                if (m_meshFilter.sharedMesh != null)
                {
                    m_meshFilter.sharedMesh = null;
                }
            }
        

            //Dont want to destroy the mesh on length change every frame (obviously).
            if (m_sideCountInternal != m_sideCount)
            {
                // Updated before RegenMeshData because PushNewIntersectionToMesh lays out vertices
                // and indices with this value.
                m_sideCountInternal = m_sideCount;
                RegenMeshData();
            }

            if (AddIntersection)
            {
                AddIntersection = false;
                TubeIntersectionData data;
                data.position = m_frontOfTrailTransform.position;
                data.up = m_frontOfTrailTransform.up;
                data.right = m_frontOfTrailTransform.right;

                // The ring must be pushed before RebuildMesh so the new vertices and triangles are
                // in the arrays that get copied.
                PushNewIntersectionToMesh(data);
            
                //Re-gen mesh
                RebuildMesh();
            }

            if (ClearIntersections)
            {
                ClearIntersections = false;
                ClearMesh();
            }
        }
    }
    
    public void ClearMesh()
    {
        // Moving the tracked transform back means the next ring, added on the following Update
        // because the list is empty, starts from the initial position.
        m_frontOfTrailTransform.localPosition = m_initialLocalPos;
        m_intersectionWorldSpace.Clear();
        m_verts.Clear();
        m_normals.Clear();
        m_tris.Clear();
        m_uvs.Clear();
        m_meshFilter.sharedMesh = null;
    }
    
    void RegenMeshData()
    {
        // Copied first because PushNewIntersectionToMesh re-adds each ring to
        // m_intersectionWorldSpace as it rebuilds.
        List<TubeIntersectionData> tempList  = new List<TubeIntersectionData>(m_intersectionWorldSpace);
        m_intersectionWorldSpace.Clear();
        m_verts.Clear();
        m_normals.Clear();
        m_uvs.Clear();
        m_tris.Clear();

        for (int i=0; i < tempList.Count; ++i)
        {
            PushNewIntersectionToMesh(tempList[i]);
        }
    
        RebuildMesh();
    }

    void PushNewIntersectionToMesh(TubeIntersectionData intersectionData)
    {
        m_intersectionWorldSpace.Add(intersectionData);
        // Do calculations for verts
        int index = m_intersectionWorldSpace.Count - 1;
        // The first ring has no earlier ring to join, so it gets vertices but no triangles.
        if (index == 0)
        {
            for (int i=0; i < m_sideCountInternal; ++i)
            {
                // Sides are spaced evenly around the ring; with 6 sides the angles are 0, 60, 120
                // and so on up to 300 degrees.
                float angle = 360.0f/m_sideCountInternal * i * Mathf.Deg2Rad;
                Vector3 absolutePos = m_intersectionWorldSpace[index].right * Mathf.Cos(angle ) * m_radius + m_intersectionWorldSpace[index].up * Mathf.Sin(angle ) * m_radius + m_intersectionWorldSpace[index].position;
                // Vertex positions are converted into this object's local space, while normals
                // point outward from the ring centre.
                m_verts.Add(transform.InverseTransformPoint(absolutePos));
                m_normals.Add((absolutePos - m_intersectionWorldSpace[index].position).normalized);
                m_uvs.Add(new Vector2(0,0));
            }
            return;
        }
    
        for (int i=0; i < m_sideCountInternal; ++i)
        {
            float angle = 360.0f/m_sideCountInternal * i * Mathf.Deg2Rad;
            Vector3 absolutePos = m_intersectionWorldSpace[index].right * Mathf.Cos(angle ) * m_radius + m_intersectionWorldSpace[index].up * Mathf.Sin(angle ) * m_radius + m_intersectionWorldSpace[index].position;
            m_verts.Add(transform.InverseTransformPoint(absolutePos));
            m_normals.Add((absolutePos - m_intersectionWorldSpace[index].position).normalized);
            // RebuildMesh, which runs after every push, calls UpdateUVs and overwrites this value.
            m_uvs.Add(new Vector2((float)(index/20),0));
            if (i != m_sideCountInternal-1)
            {
                // The first index is vertex i of the previous ring, (index-1)*n+i; each side makes
                // a quad of two triangles with the next vertex and the matching pair on the new
                // ring. With n=6, index=2 and i=0 this gives (6,7,12) and (12,7,13).
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + 1);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + m_sideCountInternal);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + m_sideCountInternal);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + 1);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + m_sideCountInternal +1);
            }
            else 
            {
                // The last side wraps around to vertex 0 of each ring. With n=6, index=1 and i=5
                // this gives (5,0,11) and (11,0,6).
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i - (m_sideCountInternal -1));
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + m_sideCountInternal);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + m_sideCountInternal);
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i - (m_sideCountInternal -1));
                m_tris.Add(index*m_sideCountInternal - m_sideCountInternal + i + 1);
            }
        }
    }

    void RebuildMesh()
    {
        // Alphas are written into the UV list before it is copied into the new mesh.
        UpdateUVs();
        if (m_mesh != null)
        {
            // The old mesh is released before it is replaced; DestroyImmediate is used outside
            // play mode, where Unity does not allow Destroy.
            if (Application.isPlaying) Destroy(m_mesh); else DestroyImmediate(m_mesh);
        }
        Mesh newMesh = new Mesh();
        newMesh.vertices = m_verts.ToArray();
        newMesh.normals = m_normals.ToArray();
        newMesh.triangles = m_tris.ToArray();
        newMesh.uv = m_uvs.ToArray();
        newMesh.name = "runtime_tube";
        m_mesh = newMesh;
        m_meshFilter.sharedMesh = newMesh;
    }

    void UpdateUVs()
    {
        // For example, with 10 rings, 5 fully visible and 1 fading, circleIndx is 3 and alpha1 is
        // 4, so rings 4 to 9 get alpha 1 and rings 0 to 3 get 0. With zero fading segments the two
        // bounds are equal, so the divide branch is never reached.
        int circleIndx = m_intersectionWorldSpace.Count - (m_tubeFullVisibleSegments + m_tubeFadingOutSegments) - 1;
        int alpha1 = m_intersectionWorldSpace.Count - m_tubeFullVisibleSegments - 1;
        for (int i=0; i < m_intersectionWorldSpace.Count; ++i)
        {
            float alpha = 0.0f;
            if (i >= alpha1)
            {
                alpha = 1.0f;
            }
            else if  (i >= circleIndx)
            {
                float blend = Mathf.Lerp(0.0f, 1.0f, (float)(i - circleIndx)/m_tubeFadingOutSegments);
                alpha = blend;
            }
            else 
            {
                alpha = 0.0f;
            }
            
            for (int j=0; j < m_sideCount; ++j)
            {
                // Alpha goes in U, and V stays 0 for every vertex of the ring.
                m_uvs[i*m_sideCount + j] = new Vector2(alpha,0);
            }
        }
    }

    Color GetColorIndex(int i)
    {
    	Color[] colorArray = new Color[]{Color.blue, Color.red, Color.green, Color.cyan, Color.yellow, Color.magenta, Color.black, Color.white};
    	return colorArray[i % colorArray.Length];
    }
}
