using UnityEngine;

/// <summary>
/// Each array is indexed directly by item sub type, so every array must hold an entry for every sub
/// type value in use.
/// </summary>
public class WargearIconList : MonoBehaviour
{
    // Reference to the link between item sub types, and the relevant icon sprite.
    [SerializeField]
    private Sprite[] m_slotIcons;
    [SerializeField]
    private Sprite[] m_slotCutouts;
    [SerializeField]
    private Sprite[] m_slotSmalls;
    [SerializeField]
    private Sprite[] m_slotSmallCutouts;

    // Access icon based on item sub type.
    public Sprite GetItemSlotIcon(int subType)
    {
        return m_slotIcons[subType];
    }
    public Sprite GetItemSlotCutout(int subType)
    {
        return m_slotCutouts[subType];
    }

    public Sprite GetItemSlotSmallIcon(int subType)
    {
        return m_slotSmalls[subType];
    }
    public Sprite GetItemSlotSmallCutout(int subType)
    {
        return m_slotSmallCutouts[subType];
    }
}
