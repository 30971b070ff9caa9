/*
 * Shows the lowest slot requirement an item fails to meet, returning true when shown and false,
 * with nothing changed, when the item already passes.
 */
using UnityEngine;
using UnityEngine.UI;

public class WargearItemWarning : MonoBehaviour
{
	[SerializeField]
	protected Image m_iconBackground;

	[SerializeField]
	protected Image m_icon;

	[SerializeField]
	protected DrateLinMeshPro m_gearScore;

	public bool Refresh(InventoryItem item)
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		if (wargearAdvisor.DoesItemPassSlotRequirement(item))
		{
			return false;
		}
		// Reached only for a failing item, which must be non-null here since its slot is read.
		ItemSlotCondition lowestSlotCondition = wargearAdvisor.GetLowestSlotCondition(item.GetSlot());
		this.m_iconBackground.gameObject.SetActive(true);
		this.m_iconBackground.sprite = UIIcons.GetInstance().GetWargearIconSmall(lowestSlotCondition.m_subType, true);
		this.m_icon.sprite = UIIcons.GetInstance().GetWargearIconSmall(lowestSlotCondition.m_subType, false);
		this.m_gearScore.text = GameText.GetGearScoreString(lowestSlotCondition.m_gearScore);
		return true;
	}
}
