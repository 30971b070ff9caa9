/*
 * Shows one craftable wargear type as a button and lets the player pick it as the target of the
 * selected pipeline. Refresh reads the type's definition, hides types that are neither unlocked
 * nor available, and enables the button only for available types that match the slot filter. It
 * also shows the equipped item of that slot when it has the same subtype. OnPressed stores the
 * choice in crafting data and refreshes the crafting screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CraftingTemplate : MonoBehaviour
{
    /// <summary>
    /// The subtype this template stands for; settable at runtime through SetWargearDefIndex.
    /// </summary>
    [SerializeField] ItemSubType m_wargearDefIndex;
    [SerializeField] Image m_iconImageBG;
    [SerializeField] Image m_iconImage;
    [SerializeField] GameObject m_lockedImage;
    [SerializeField] PTUIScreenButton m_button;
    [SerializeField] DrateLinMeshPro m_typeText;
    [SerializeField] Image m_equippedItemIconBG;
    [SerializeField] Image m_equippedItemIcon;
    [SerializeField] DrateLinMeshPro m_gearScoreText;
    
    bool m_locked;
    bool m_available;
    
    public void Refresh(ItemSlot filter)
    {
        WargearItemDef wargearDef = WargearDatabase.GetInstance().GetItemDef(m_wargearDefIndex);
        m_available = wargearDef.availableForCrafting;
        // Locked only when the type is neither unlocked nor available for crafting, and locked
        // templates deactivate their whole object.
        m_locked = !wargearDef.unlocked && !m_available;
        gameObject.SetActive(!m_locked);
        
        m_iconImageBG.gameObject.SetActive(!m_locked);
        m_typeText.gameObject.SetActive(!m_locked);
        m_lockedImage.SetActive(m_locked);
        
        m_typeText.text = GameText.Get(wargearDef.GetStringID(), false);
        m_iconImageBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(wargearDef.subType, true);
        m_iconImage.sprite = UIIcons.GetInstance().GetWargearIconSmall(wargearDef.subType, false);
        
        // ItemSlot.None as filter allows every slot.
        if (m_available && (filter == ItemSlot.None || filter == wargearDef.slot))
        {
            m_button.SetInteractable(true);
        }
        else
        {
            m_button.SetInteractable(false);
        }
        
        // The equipped item is shown only when it has this template's subtype, not merely the same
        // slot.
        var invItem = GameData.GetInstance().GetInventory().GetEquippedItem(wargearDef.slot);
        if (invItem != null && invItem.GetSubType() == wargearDef.subType)
        {
            m_equippedItemIconBG.gameObject.SetActive(true);
            m_equippedItemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(invItem.GetSubType(), true);
            m_equippedItemIconBG.color = invItem.GetQualityColor();
            m_equippedItemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(invItem.GetSubType(), false);
            m_equippedItemIcon.color = invItem.GetQualityColor();
            m_gearScoreText.text = GameText.GetGearScoreString(invItem.CalcGearScore());
            
        }
        else
        {
            m_equippedItemIconBG.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Returns the template's local x when it is selectable, else 0, so callers cannot tell a
    /// disabled template from one placed at x 0.
    /// </summary>
    public float GetCentreIfUnlocked()
    {
        float returnVal = 0f;
        if (!m_locked && m_button.interactable)
        {
            returnVal = gameObject.transform.localPosition.x;
        }
        return returnVal;
    }
    
    public bool IsAvailable()
    {
        return !m_locked && m_button.interactable;
    }
    
    /// <summary>
    /// Checks availability directly rather than button interactability, so the slot filter does not
    /// block it.
    /// </summary>
    public void OnPressed()
    {
        if (!m_locked && m_available)
        {
            GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
            int selectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
            craftingData.SetTargetSubType(selectedPipelineIndex, m_wargearDefIndex);

            UIScreen_Crafting.GetInstance().RefreshAll();
            PTInterventionSystem.Refresh();
        }
    }
    
    public ItemSubType GetWargearDefIndex()
    {
        return m_wargearDefIndex;
    }
    
    public void SetWargearDefIndex(ItemSubType subtype)
    {
        m_wargearDefIndex = subtype;
    }
}
