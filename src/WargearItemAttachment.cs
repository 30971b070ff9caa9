/*
 * Pairs one child object with the attach-point key that WargearItem resolves when placing it.
 */
using UnityEngine;

[System.Serializable]
public class WargearItemAttachment
{
    public GameObject m_child;
    public string m_attachPoint = string.Empty;

    public WargearItemAttachment(GameObject childObj)
    {
        m_child = childObj;
    }
}
