/*
 * Pooled list header that shows localized text for a string ID.
 */
using UnityEngine;

public class SubHeaderListEntry : PTPoolable 
{
    [SerializeField]
    private DrateLinMeshPro m_text;
    
    public void SetTitle(string strID)
    {
        m_text.text = GameText.Get( strID );
    }
}
