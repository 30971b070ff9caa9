/*
 * Collects decals spawned on collider surfaces and draws them all as one dynamic mesh, with one
 * submesh per material. Start groups each configured DecalType under a DecalInstanceList keyed by
 * its Material, and assigns the renderer's materials in that list order, so a list's index equals
 * its submesh index. CreateDecal builds four world-space corners and adds the instance only if
 * every corner lies on the hit collider. Each Update advances a shared clock and drops expired
 * instances. When anything changed, BuildMesh rewrites the pooled vertex arrays and each list's
 * index array, which grow and shrink in fixed steps.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DecalType
{
    public string    Name           = string.Empty;
    public Material  Mtl;
    /// <summary>
    /// U0/V0 and U1/V1 bound the texture rectangle; BuildMesh maps U0,V0 to the first corner and
    /// U1,V1 to the third.
    /// </summary>
    public float     U0;
    public float     V0;
    public float     U1             = 1.0f;
    public float     V1             = 1.0f;
    public float     Width          = 1.0f;
    public float     Height         = 1.0f;
    /// <summary>
    /// Base lifetime in seconds; each spawn scales it by a random factor from 0.75 to 1.25, so 5
    /// gives 3.75 to 6.25.
    /// </summary>
    public float     Lifetime       = 5.0f;
    /// <summary>
    /// Each spawn scales Width and Height by a random factor in [1 - SizeVariance, 1 +
    /// SizeVariance]; 0.2 gives 0.8 to 1.2.
    /// </summary>
    public float     SizeVariance;
    /// <summary>
    /// When set, UV2.y carries the spawn time; otherwise it holds -1.
    /// </summary>
    public bool      FadeIn;

    [System.NonSerialized]
    public DecalInstanceList m_targetList;
}

/// <summary>
/// Live decals drawn with one material, plus the triangle indices for their submesh.
/// </summary>
public class DecalInstanceList
{
    public Material         m_Mtl;
    public int[]            m_aIndices;
    public List<DecalInstance> m_Instances = new List<DecalInstance>();

    /// <summary>
    /// 384 indices, which is room for 64 quads of six indices each.
    /// </summary>
    const int k_iIndexResizeIncrement = 64 * 6;

    public DecalInstanceList( Material m )
    {
        m_Mtl = m;
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift an unvisited element into the index just
    /// checked. Returns true if anything expired, which tells the manager to rebuild the mesh.
    /// </summary>
    public bool Update( float fDecalTimer, float fTimeStep )
    {
        bool bRes = false;
        int iNumDecals = m_Instances.Count;
        for ( int i = iNumDecals -1; i >= 0; i -- )
        {
            if ( fDecalTimer > m_Instances[i].fDespawnTime )
            {
                m_Instances.RemoveAt( i );
                bRes = true;
            }
        }
        return bRes;
    }

    /// <summary>
    /// Sizes the index buffer in steps of 384 and rewrites it for quads whose vertices start at
    /// iFirstVert. Growing jumps past the need: 100 decals need 600 indices, so a 384 buffer
    /// becomes (600/384 + 1) * 384 = 768. Shrinking drops one step per call, and only when more
    /// than one step is spare, so 1536 with no decals becomes 1152.
    /// </summary>
    public void ReallocIndexData( int iFirstVert, int iNumDecals)
    {
        int iCurNumIndices = m_aIndices == null ? 0 : m_aIndices.Length;
        int iTargetNumVerts = (iNumDecals * 6);
        int iNewSize = iCurNumIndices;

        // Grow
        if ( iTargetNumVerts > iCurNumIndices )
        {
            iNewSize = ( iTargetNumVerts / k_iIndexResizeIncrement + 1) * k_iIndexResizeIncrement;
        }

        // Shrink
        if ( iCurNumIndices > (iTargetNumVerts + k_iIndexResizeIncrement) )
        {
            iNewSize = iCurNumIndices - k_iIndexResizeIncrement;
        }

        // Keeps at least one step even when there are no decals.
        iNewSize = Mathf.Max( iNewSize, k_iIndexResizeIncrement );

        if ( iNewSize != iCurNumIndices )
        {
            m_aIndices = new int[iNewSize];
        }

        // Reset indices
        int iIndex = 0;
        int iVert = iFirstVert;
        // Each quad becomes two triangles, (0,1,2) and (0,2,3), over its four consecutive
        // vertices.
        for ( int i = 0; i < iNumDecals; i ++ )
        {
            m_aIndices[iIndex + 0] = iVert + 0;
            m_aIndices[iIndex + 1] = iVert + 1;
            m_aIndices[iIndex + 2] = iVert + 2;

            m_aIndices[iIndex + 3] = iVert + 0;
            m_aIndices[iIndex + 4] = iVert + 2;
            m_aIndices[iIndex + 5] = iVert + 3;

            iIndex += 6;
            iVert += 4;
        }

        // Tail entries are all 0, so they form degenerate triangles that cover no pixels.
        for ( int i = iIndex; i < m_aIndices.Length; i ++ )
        {
            m_aIndices[i] = 0;
        }
    }

    /// <summary>
    /// Only creates the instance; it is not tracked until AddDecal is called.
    /// </summary>
    public DecalInstance CreateDecal()
    {
        DecalInstance di = new DecalInstance();
        return di;
    }

    public void AddDecal( DecalInstance di )
    {
        m_Instances.Add( di );
    }
}

public class DecalInstance
{
    public DecalType    decalType;
    public float        fSpawnTime;
    public float        fDespawnTime;
    /// <summary>
    /// World-space corners in the order bottom-left, bottom-right, top-right, top-left of the
    /// decal's local frame.
    /// </summary>
    public Vector3[]    avCorners = new Vector3 [4];
}

public class DecalManager : MonoBehaviour
{
    /// <summary>
    /// Counted in decals, which is 256 vertices per step.
    /// </summary>
    const int k_iVertexResizeIncrement = 64;

    /// <summary>
    /// Set in Start; until then both SpawnDecal overloads return false.
    /// </summary>
    private static DecalManager         s_Instance;
    public DecalType[]                  DecalTypes;

    Dictionary<string,DecalType>        m_DecalDict = new Dictionary<string, DecalType>();
    List<DecalInstanceList>             m_DecalLists = new List<DecalInstanceList>();

    Mesh                                m_Mesh;
    MeshFilter                          m_Filter;
    MeshRenderer                        m_Renderer;

    bool                                m_bDirty;
    float                               m_fDecalTimer;

    Vector3[] m_aVerts;
    Vector2[] m_aUVs;
    Vector2[] m_aUV2s;
    Color32[] m_aColors;

    public static bool SpawnDecal( string strTypeName, Vector3 vPos, Vector3 vNormal, Collider col )
    {
        if ( s_Instance == null )
            return false;

        return s_Instance.CreateDecal( strTypeName, vPos, vNormal, col );
    }

    /// <summary>
    /// Casts from vPos against vNormal for up to fMaxRange on the decal layers, then spawns at the
    /// hit point using the surface's own normal. Returns false on a miss.
    /// </summary>
    public static bool SpawnDecal( string strTypeName, Vector3 vPos, Vector3 vNormal, float fMaxRange )
    {
        if ( s_Instance == null )
            return false;

        RaycastHit hit;
        if (Physics.Raycast ( vPos, -vNormal, out hit, fMaxRange, LayerHelper.DecalLayerMask()))
        {
            return s_Instance.CreateDecal( strTypeName, hit.point, hit.normal, hit.collider);
        }
        return false;
    }

    void Start ()
    {
        s_Instance = this;

        // Dictionary.Add throws if two types share a Name.
        foreach ( DecalType t in DecalTypes )
        {
            t.m_targetList = GetInstanceList(t.Mtl);
            m_DecalDict.Add( t.Name, t );
        }

        m_Mesh = new Mesh();
        m_Mesh.MarkDynamic();

        m_Filter = gameObject.AddComponent<MeshFilter>();
        m_Renderer = gameObject.AddComponent<MeshRenderer>();

        m_Filter.mesh = m_Mesh;

        // Materials are listed in m_DecalLists order, the same order BuildMesh uses for submesh
        // indices.
        Material[] aMats = new Material[ m_DecalLists.Count ];
        for ( int i = 0; i < m_DecalLists.Count; i ++ )
        {
            aMats[i] = m_DecalLists[i].m_Mtl;
        }
        m_Renderer.materials = aMats;
    }

    private bool CreateDecal( string strTypeName, Vector3 vPos, Vector3 vNormal, Collider col )
    {
        DecalType decalType = null;
        if ( m_DecalDict.TryGetValue( strTypeName, out decalType ) )
        {
            DecalInstance di = decalType.m_targetList.CreateDecal();

            Quaternion qSpin = Quaternion.Euler( 0, 0, Random.Range( 0, 360.0f ) );
            // LookRotation points local +Z along the normal, so the quad built in local XY lies
            // flat on the surface; qSpin adds a random turn about that normal.
            Quaternion qOrient = Quaternion.LookRotation( vNormal ) * qSpin;

            Matrix4x4 mat = Matrix4x4.TRS( vPos, qOrient, Vector3.one );

            di.fSpawnTime = m_fDecalTimer;
            di.fDespawnTime = m_fDecalTimer + decalType.Lifetime * Random.Range( 0.75f, 1.25f );
            di.decalType = decalType;

            float fSize = Random.Range( 1.0f - decalType.SizeVariance, 1.0f + decalType.SizeVariance);
            float fHalfWidth = fSize * decalType.Width * 0.5f;
            float fHalfHeight = fSize * decalType.Height * 0.5f;
            di.avCorners[0] = mat.MultiplyPoint3x4( new Vector3( -fHalfWidth, -fHalfHeight, 0 ) );
            di.avCorners[1] = mat.MultiplyPoint3x4( new Vector3( fHalfWidth, -fHalfHeight, 0 ) );
            di.avCorners[2] = mat.MultiplyPoint3x4( new Vector3( fHalfWidth, fHalfHeight, 0 ) );
            di.avCorners[3] = mat.MultiplyPoint3x4( new Vector3( -fHalfWidth, fHalfHeight, 0 ) );

            // Each corner is lifted along the normal by half of sizeScaler, and a ray is cast back
            // down against col for at most sizeScaler. For a 1 x 1 decal, sizeScaler is (1 + 1) *
            // 0.025 = 0.05, so the collider must lie within 0.025 on either side of each corner. A
            // corner hanging over an edge misses, and the decal is rejected.
            bool bCanSpawn = true;
            const float normalProjectDist = 0.025f;
            RaycastHit rch;
            float sizeScaler = (decalType.Width + decalType.Height) * normalProjectDist;
            Vector3 outwardNormalPush = vNormal * sizeScaler * 0.5f;
            for ( int i = 0; i < 4; i ++ )
            {
                Ray ray = new Ray( di.avCorners[i] + outwardNormalPush, -vNormal);
                if (!col.Raycast(ray, out rch, sizeScaler))
                {
                    bCanSpawn = false;
                }
            }
            
            if ( bCanSpawn )
            {
                decalType.m_targetList.AddDecal( di );
                m_bDirty = true;
            }
            return bCanSpawn;
        }

        // Unknown type names spawn nothing.
        return false;
    }

    void Update ()
    {
        float fDt = Time.deltaTime;

        m_fDecalTimer += fDt;

        for ( int i = 0; i < m_DecalLists.Count; i ++ )
        {
            // Uses |= rather than || so that every list's Update runs and expires its decals, even
            // after an earlier list has reported a change.
            m_bDirty |= m_DecalLists[i].Update( m_fDecalTimer, fDt );
        }

        // Publishes the same clock that BuildMesh writes into UV2, so shader code reading this
        // global can compare against those times.
        Shader.SetGlobalFloat( "_DecalTimer", m_fDecalTimer );

        if ( m_bDirty )
        {
            BuildMesh();
            m_bDirty = false;
        }
    }

    void BuildMesh()
    {
        int iTotalDecals = 0;
        for ( int i = 0; i < m_DecalLists.Count; i ++ )
        {
            iTotalDecals += m_DecalLists[i].m_Instances.Count;
        }

        bool bAllocatedVertexData = ReallocVertexData( iTotalDecals );

        // Decals are written list by list, so each list's quads occupy one contiguous vertex
        // range, which the index pass below relies on.
        int iVert = 0;
        for ( int i = 0; i < m_DecalLists.Count; i ++ )
        {
            int iCount = m_DecalLists[i].m_Instances.Count;
            for ( int j = 0; j < iCount; j++, iVert += 4 )
            {
                DecalInstance di = m_DecalLists[i].m_Instances[j];
                DecalType dt = di.decalType;

                m_aVerts[iVert + 0] = di.avCorners[0];
                m_aVerts[iVert + 1] = di.avCorners[1];
                m_aVerts[iVert + 2] = di.avCorners[2];
                m_aVerts[iVert + 3] = di.avCorners[3];

                m_aUVs[iVert + 0].Set( dt.U0, dt.V0 );
                m_aUVs[iVert + 1].Set( dt.U1, dt.V0 );
                m_aUVs[iVert + 2].Set( dt.U1, dt.V1 );
                m_aUVs[iVert + 3].Set( dt.U0, dt.V1 );

                // UV2.x holds the despawn time and UV2.y the spawn time, or -1 when FadeIn is off.
                float fStartFade = dt.FadeIn ? di.fSpawnTime : -1.0f;
                m_aUV2s[iVert + 0].Set( di.fDespawnTime, fStartFade );
                m_aUV2s[iVert + 1].Set( di.fDespawnTime, fStartFade );
                m_aUV2s[iVert + 2].Set( di.fDespawnTime, fStartFade );
                m_aUV2s[iVert + 3].Set( di.fDespawnTime, fStartFade );

                Color32 col = new Color32( 0xff, 0xff, 0xff, 0xff );
                m_aColors[iVert + 0] = col;
                m_aColors[iVert + 1] = col;
                m_aColors[iVert + 2] = col;
                m_aColors[iVert + 3] = col;
            }
        }

        // After a reallocation, vertices past the last decal are zeroed and given a transparent
        // color.
        if ( bAllocatedVertexData )
        {
            Color32 col = new Color32( 0x00, 0x00, 0x00, 0x00 );
            for ( int i = iVert; i < m_aVerts.Length; i ++ )
            {
                m_aVerts[i] = Vector3.zero;
                m_aUVs[i] = Vector3.zero;
                m_aUV2s[i] = Vector3.zero;
                m_aColors[i] = col;
            }
        }

        // Clearing first stops Unity from rejecting the new vertex array when it is shorter than
        // what the old triangles still reference.
        m_Mesh.Clear();

        m_Mesh.vertices = m_aVerts;
        m_Mesh.uv = m_aUVs;
        m_Mesh.uv2 = m_aUV2s;
        m_Mesh.colors32 = m_aColors;

        m_Mesh.subMeshCount = m_DecalLists.Count;

        // iVertIndex counts decals, so multiplying by 4 gives the list's first vertex: lists of 3
        // and 5 decals start at vertices 0 and 12.
        int iVertIndex = 0;
        for ( int i = 0; i < m_DecalLists.Count; i ++ )
        {
            int iNumDecals = m_DecalLists[i].m_Instances.Count;
            m_DecalLists[i].ReallocIndexData( iVertIndex * 4, iNumDecals );
            m_Mesh.SetTriangles( m_DecalLists[i].m_aIndices, i );

            iVertIndex += iNumDecals;
        }

        m_Mesh.RecalculateBounds();
    }

    bool ReallocVertexData( int iNumDecals )
    {
        // Shifting right by 2 converts vertices to decals, at four vertices each.
        int iCurNumDecalsAlloced = ( m_aVerts == null ? 0 : m_aVerts.Length ) >> 2;
        int iTargetNumDecals = iCurNumDecalsAlloced;

        // Grow
        if ( iNumDecals > iCurNumDecalsAlloced )
        {
            // For example, 130 decals with 64 allocated gives (130/64 + 1) * 64 = 192.
            iTargetNumDecals = ( iNumDecals / k_iVertexResizeIncrement + 1 ) * k_iVertexResizeIncrement;
        }

        // Shrink
        if ( iCurNumDecalsAlloced > (iNumDecals + k_iVertexResizeIncrement) )
        {
            // Shrinks by one 64-decal step per rebuild, and only when more than one step is spare:
            // 192 allocated with 10 in use becomes 128.
            iTargetNumDecals = iCurNumDecalsAlloced - k_iVertexResizeIncrement;
        }

        if ( iTargetNumDecals != iCurNumDecalsAlloced )
        {
            // Converts back to vertices with a floor of 64 decals. Returns true only when new
            // arrays were made, which BuildMesh uses to decide whether to clear the tail.
            iTargetNumDecals = Mathf.Max( iTargetNumDecals, k_iVertexResizeIncrement ) * 4;

            m_aVerts = new Vector3[iTargetNumDecals];
            m_aUVs = new Vector2[iTargetNumDecals];
            m_aUV2s = new Vector2[iTargetNumDecals];
            m_aColors = new Color32[iTargetNumDecals];

            return true;
        }

        return false;
    }

    /// <summary>
    /// Lists are matched by material reference; a new material appends a list, so the order follows
    /// first appearance in DecalTypes.
    /// </summary>
    DecalInstanceList GetInstanceList( Material m )
    {
		for ( int i = 0; i < m_DecalLists.Count; i ++ )
		{
			if ( m_DecalLists[i].m_Mtl == m )
			{
				return m_DecalLists[i];
			}
		}

		DecalInstanceList list = new DecalInstanceList( m );
		m_DecalLists.Add( list );
		return list;
    }
}
