/*
 * Switches on the single PTSpriteToggle whose array position equals the index and switches all the
 * others off. An index outside the array switches them all off.
 */
using UnityEngine;

public class PTUIIndexBasedSpriteToggler : MonoBehaviour {

    [SerializeField]
    PTSpriteToggle[] m_spriteToggles;

    public void TriggerRefresh(int index) {
        for(int i=0; i<m_spriteToggles.Length; i++) {
            m_spriteToggles[i].Toggle(i == index);
        }
    }

    public void SetTogglesManually(GameObject[] objectArray) {
        m_spriteToggles = new PTSpriteToggle[objectArray.Length];

        for (int i = 0; i < objectArray.Length; i++) {
            PTSpriteToggle spriteToggle = objectArray[i].GetComponent<PTSpriteToggle>();
            // Objects without the component leave their slot null, which keeps the positions
            // aligned with the given array.
            if (spriteToggle != null) { m_spriteToggles[i] = spriteToggle; }
        }
    }
}
