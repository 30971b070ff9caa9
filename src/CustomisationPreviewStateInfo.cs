/*
 * Data holder with no behaviour: a customisation tab, a locked selection, a KnightState and an
 * ItemSlot, all public fields.
 */
using UnityEngine;

public class CustomisationPreviewStateInfo
{
    public UIScreen_Customisation.CustomisationTab      m_selectedTab;
    public CustomisationLockedSelection                 m_lockedSelection;
    public KnightState                                  m_tabRevertKnightState;
    public ItemSlot                                     m_selectedSlot;
}
