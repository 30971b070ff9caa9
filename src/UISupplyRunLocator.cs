/*
 * Stores a locator's serialized ID and title text for other code to read.
 */
using UnityEngine;

public class UISupplyRunLocator : MonoBehaviour
{
    [SerializeField]
    int m_ID;

    [SerializeField]
    DrateLinMeshPro m_titleText;

    public int GetID()
    {
        return m_ID;
    }

    public DrateLinMeshPro GetTitleText()
    {
        return m_titleText;
    }
}
