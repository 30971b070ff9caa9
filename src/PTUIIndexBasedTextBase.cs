/*
 * Stores an index and re-renders the text, leaving each subclass to turn the index into content.
 */
using UnityEngine;

public class PTUIIndexBasedTextBase : DrateLinStringID {
    
    protected int m_index;

    public void TriggerRefresh(int index) {
        m_index = index;
        RefreshTextFromStringID();
    }
}
