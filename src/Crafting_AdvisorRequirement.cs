/*
 * Adds selection to a requirement row: Refresh marks the button selected, stores the row index and
 * labels the slot, and Pressed passes that index back to the owning advisor area.
 */
using UnityEngine;

public class Crafting_AdvisorRequirement : WargearRequirements
{
    [SerializeField]
    private UINavButton         m_button;

    [SerializeField]
    private Crafting_AdvisorArea    m_advisorArea;
    
    private int                 m_requirementIndex;

    private void Awake()
    {
    }

    public void Refresh(InventoryItem item, int requirementIndex, bool selected)
    {
        Refresh(item);

        m_button.SetSelected(selected);
        m_requirementIndex = requirementIndex;
        Refresh(item);
        // Set after both base refreshes, so the slot name is the text that stays in this label.
        m_requiresText.text = InventoryItem.GetSlotName(item.GetSlot());
    }

    public void Pressed()
    {
        m_advisorArea.SelectRequirement(m_requirementIndex);
    }
}
