/*
 * Each frame, finds the first marker in array order whose world x (or y when vertical) is at or
 * above zero, and sends its index to every linked text and sprite toggler. Refresh notifies them
 * only when the index changes. Reset sets the index to -1 so the next Update resends even an
 * unchanged index.
 */
using UnityEngine;

public class PTUIScrollBasedUpdater : MonoBehaviour {

    [SerializeField]
    bool m_vertical;
    [SerializeField]
    GameObject[] m_markers;

    [SerializeField]
    PTUIIndexBasedTextBase[] m_texts;
    [SerializeField]
    PTUIIndexBasedSpriteToggler[] m_spriteTogglers;

    int m_index = -1;

    public void Reset() {
        m_index = -1;
    }

    void Update() {
        for (int i = 0; i < m_markers.Length; i++) {

            float comparisonPosition = 0;
            if (m_vertical)
            { comparisonPosition = m_markers[i].transform.position.y; }
            else
            { comparisonPosition = m_markers[i].transform.position.x; }

            // If no marker qualifies, the previous index stays in place.
            if (comparisonPosition >= 0) {

                Refresh(i);
                break;
            }
        }
    }

    public void Refresh(int index) {
        if (m_index != index) {

            m_index = index;

            for (int i = 0; i < m_texts.Length; i++) {
                m_texts[i].TriggerRefresh(index);
            }

            for (int i = 0; i < m_spriteTogglers.Length; i++) {
                m_spriteTogglers[i].TriggerRefresh(index);
            }
        }
    }

    public void SetMarkersManually(GameObject[] objectArray) {
        m_markers = objectArray;
    }

    public int GetIndex() {
        return m_index;
    }
}
