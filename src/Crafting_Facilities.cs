/*
 * Shows the highest gear level allowed at the current crafting level, read from the FacilityGL
 * table with the crafting level as its index.
 */
using UnityEngine;

public class Crafting_Facilities : MonoBehaviour
{
    [SerializeField]
    private DrateLinMeshPro m_facilitesLevelText;
    [SerializeField]
    private DrateLinMeshPro m_facilitesInfoText;

    public void Refresh()
    {
        GameDataCrafting gameCrafting = GameData.GetInstance().GetCraftingData();
        int craftingLevel = gameCrafting.GetCraftingLevel();
        int maxTier = CoreValues.Get().FacilityGL[craftingLevel];

        m_facilitesInfoText.text = string.Format(GameText.Get("STR_ALLOWS_CRAFTING_TO_X"), craftingLevel, maxTier);
    }
}
