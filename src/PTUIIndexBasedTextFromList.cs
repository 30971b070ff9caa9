/*
 * Takes the string ID at the stored index from the list, then renders it through the inherited
 * text refresh.
 */
using UnityEngine;

public class PTUIIndexBasedTextFromList : PTUIIndexBasedTextBase {

    [SerializeField]
    string[] m_stringIDs;

    public override void RefreshTextFromStringID() {
        m_stringID = m_stringIDs[m_index];
        base.RefreshTextFromStringID();
    }

    public void SetStringList(string[] stringIDs) {
        m_stringIDs = stringIDs;
    }
}
