/*
 * Shows text for an index shifted by m_indexOffset, in one of two ways. The shifted index is
 * either appended to the root ID (root "level_", index 2, offset 1 gives "level_3") or passed as
 * {0} into the format string returned for the root ID.
 */
using UnityEngine;

public class PTUIIndexBasedText : PTUIIndexBasedTextBase {

    [SerializeField]
    string m_rootStringID;
    [SerializeField]
    bool m_appendIndexToStringId;
    [SerializeField]
    int m_indexOffset;

    public override void RefreshTextFromStringID() {
        if (m_appendIndexToStringId) {
            m_stringID = m_rootStringID + (m_index + m_indexOffset);
            base.RefreshTextFromStringID();
        }
        else {
            m_TMProObject.text = string.Format(DrateLin.Get(m_textBlock, m_rootStringID, false), m_index + m_indexOffset);
            m_TMProObject.ForceMeshUpdate();
        }
    }
}
