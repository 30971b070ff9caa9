/*
 * Keeps a list of highlight entries, each pairing a target reference with a highlight type, and
 * the type indexes a definition in m_HighlightDefs. Add skips duplicate pairs and types with no
 * definition, and Remove deletes the first matching pair. Update does nothing in melee mode.
 * Otherwise it draws a spinning quad at each valid target, sized by the target's radius times the
 * definition's scale, and drops entries whose target is no longer valid. Other code reaches the
 * component through a static instance set in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

class UnitHighlight
{
    public AttackableObjectReference m_AttackableRef;
    public EUnitHighlightType        m_eHighlightType;
    public float                     m_fFade;
    /// <summary>
    /// Per-highlight copy of the definition's material, created the first time Update draws this
    /// highlight.
    /// </summary>
    public Material                  m_MtlInst;
    
    public UnitHighlight(AttackableObjectReference attackableRef, EUnitHighlightType highlightType)
    {
        m_AttackableRef  = attackableRef;
        m_eHighlightType = highlightType;
        m_fFade          = 1.0f;
        m_MtlInst        = null;
    }
}

[System.Serializable]
public class UnitHighlightDef 
{
    public string   m_Name      = string.Empty;
    public Material m_Material  = null;
    public float    m_Scale     = 3.0f;
    public float    m_RotSpeed  = 20f;
    public Vector3  m_Offset    = Vector3.up * 0.1f;
}


public class UnitHighlightManager : MonoBehaviour 
{
    public List<UnitHighlightDef>   m_HighlightDefs = new List<UnitHighlightDef>();
    public Mesh                     m_QuadMesh      = null;
    
    /// <summary>
    /// Set by Awake, so with several managers the last one to wake is returned.
    /// </summary>
    private static UnitHighlightManager s_Instance = null;
    private List<UnitHighlight>         m_Highlights = new List<UnitHighlight>();
    
    void Awake()
    {
        s_Instance = this;
    }

    public static UnitHighlightManager GetInstance()
    {
        return( s_Instance );
    }
    
    public void Add(AttackableObjectReference attackableRef, EUnitHighlightType highlightType)
    {
        for (int iH = 0; iH < m_Highlights.Count; iH++)
        {
            if (m_Highlights[iH].m_AttackableRef == attackableRef && m_Highlights[iH].m_eHighlightType == highlightType)
            {
                return;
            }
        }
        
        // The enum value is used directly as a list index, so a type whose value is 2 needs at
        // least three definitions.
        int iHighlightDef = (int) highlightType;
        if (m_HighlightDefs.Count <= iHighlightDef || m_HighlightDefs[iHighlightDef] == null)
        {
            return;
        }
        
        UnitHighlight newHighlight = new UnitHighlight(attackableRef, highlightType);
        m_Highlights.Add(newHighlight);
    }
    
    public void Remove(AttackableObjectReference attackableRef, EUnitHighlightType highlightType)
    {
        for (int iH = 0; iH < m_Highlights.Count; iH++)
        {
            if (m_Highlights[iH].m_AttackableRef == attackableRef && m_Highlights[iH].m_eHighlightType == highlightType)
            {
                m_Highlights.RemoveAt(iH);
                return;
            }
        }
    }
    
    void Update()
    {
        if (Game.GetInstance().IsInMeleeMode())
        {
            return;
        }
        
        // The loop runs backwards so that RemoveAt does not shift an entry that has not been
        // visited yet.
        for (int iH = m_Highlights.Count - 1; iH >= 0; iH--)
        {
            UnitHighlight highlight = m_Highlights[iH];

            if (highlight.m_AttackableRef.IsValid())
            {
                AttackableObject attackable = highlight.m_AttackableRef.Attackable;
                
                UnitHighlightDef highlightDef = m_HighlightDefs[(int)highlight.m_eHighlightType];
                
                if (highlight.m_MtlInst == null)
                {
                    highlight.m_MtlInst = new Material(highlightDef.m_Material);
                }
                
                float scale = attackable.ApproxRadius * highlightDef.m_Scale;
                
                Vector3 scaleVec = new Vector3(scale, scale, scale);
                // The 90 degree X rotation lays the quad flat, and the Y angle turns at 30 degrees
                // per second of level time.
                Matrix4x4 matrix = Matrix4x4.TRS(attackable.transform.position + highlightDef.m_Offset,
                                                 Quaternion.Euler(90.0f, Time.timeSinceLevelLoad * 30.0f, 0.0f),
                                                 scaleVec);
                // DrawMesh only draws for the current frame, so each highlight has to be drawn
                // again on every Update.
                Graphics.DrawMesh(m_QuadMesh,
                                  matrix,
                                  highlight.m_MtlInst,
                                  0);
            }
            else
            {
                m_Highlights.RemoveAt(iH);
            }
        }
    }
}
