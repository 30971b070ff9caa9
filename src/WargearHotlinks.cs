/*
 * Fills in and shows the hotlinks offered for the selected wargear slot: a forge link describing
 * the lowest required item when crafting is possible, an upgrade link for the advisor's best
 * upgrade candidate, and an advisor link that is always shown. Each visible link gets a caption,
 * background and foreground icons and a gear score.
 */
using UnityEngine;
using UnityEngine.UI;

public class WargearHotlinks : WargearHotlinksBase
{
	[SerializeField]
	private GameObject m_doOneOfTheseText;

	[SerializeField]
	private GameObject m_forgeHotLink;

	[SerializeField]
	private GameObject m_upgradeHotLink;

	[SerializeField]
	private GameObject m_advisorHotLink;

	[SerializeField]
	private DrateLinMeshPro m_upgradeHotLinkText;

	[SerializeField]
	private Image m_upgradeHotLinkIconBG;

	[SerializeField]
	private Image m_upgradeHotLinkIcon;

	[SerializeField]
	private DrateLinMeshPro m_upgradeHotLinkGearScoreText;

	[SerializeField]
	private DrateLinMeshPro m_forgeHotLinkText;

	[SerializeField]
	private Image m_forgeHotLinkIconBG;

	[SerializeField]
	private Image m_forgeHotLinkIcon;

	[SerializeField]
	private DrateLinMeshPro m_forgeHotLinkGearScoreText;

	public override void Refresh(ItemSlot selectedSlot)
	{
		bool showForge = false;
		bool showUpgrade = false;
		bool showAdvisor = true;
		this.m_doOneOfTheseText.SetActive(true);
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		if (wargearAdvisor.IsItPossibleToCraftItems())
		{
			showForge = true;
			// Craft caption, icons and score come from the lowest slot condition for the selected
			// slot; the score gets a trailing plus.
			ItemSlotCondition lowestSlotCondition = wargearAdvisor.GetLowestSlotCondition(selectedSlot);
			ItemSubType subType = lowestSlotCondition.m_subType;
			WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef(subType);
			this.m_forgeHotLinkText.text = string.Format(GameText.Get("STR_CRAFT_A_NEW_X"), GameText.Get(itemDef.GetStringID()));
			this.m_forgeHotLinkIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
			this.m_forgeHotLinkIconBG.color = Color.white;
			this.m_forgeHotLinkIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, false);
			this.m_forgeHotLinkIcon.color = Color.white;
			this.m_forgeHotLinkGearScoreText.text = GameText.GetGearScoreString(lowestSlotCondition.m_gearScore) + "+";
		}
		// Called first so the two getters below read a result for this slot.
		wargearAdvisor.DetermineBestUpgradeOption(selectedSlot);
		InventoryItem bestUpgradeOption = wargearAdvisor.GetBestUpgradeOption();
		if (bestUpgradeOption != null)
		{
			showUpgrade = true;
			ItemSubType upgradeSubType = bestUpgradeOption.GetSubType();
			this.m_upgradeHotLinkText.text = string.Format(GameText.Get("STR_UPGRADE_A_X"), bestUpgradeOption.GetNameText());
			this.m_upgradeHotLinkIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(upgradeSubType, true);
			// Unlike the forge icons, which are white, the upgrade icons take the candidate's
			// quality colour.
			this.m_upgradeHotLinkIconBG.color = bestUpgradeOption.GetQualityColor();
			this.m_upgradeHotLinkIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(upgradeSubType, false);
			this.m_upgradeHotLinkIcon.color = bestUpgradeOption.GetQualityColor();
			this.m_upgradeHotLinkGearScoreText.text = GameText.GetGearScoreString(wargearAdvisor.GetBestUpgradeOptionGearScore());
		}
		// Visibility is applied last; a hidden link keeps its texts from an earlier refresh.
		this.m_forgeHotLink.SetActive(showForge);
		this.m_upgradeHotLink.SetActive(showUpgrade);
		this.m_advisorHotLink.SetActive(showAdvisor);
	}
}
