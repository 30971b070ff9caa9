using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Holds what the customisation screen needs to restore its preview: the tab, the locked pick, and
/// the knight state to revert to when the tab changes.
/// </summary>
public class CustomisationPreviewStateInfo
{
    public UIScreen_Customisation.CustomisationTab      m_selectedTab;
    public CustomisationLockedSelection                 m_lockedSelection;
    public KnightState                                  m_tabRevertKnightState;
    public ItemSlot                                     m_selectedSlot;
}

/// <summary>
/// A locked item picked for preview, with its unlock state, ID and display name.
/// </summary>
public class CustomisationLockedSelection
{
    public UnlockState m_state;
    public string m_id;
    public string m_dispName;

    public CustomisationLockedSelection(UnlockState state, string id, string dispName)
    {
        m_state = state;
        m_id = id;
        m_dispName = dispName;
    }
}
