/*
 * Lists the item types and gear scores the selected mission challenge requires for an item's slot,
 * as alternatives joined by separators, and returns whether the list is shown. It returns false
 * with the display untouched when no mission is selected, the item is null, the slot has no
 * conditions or the item already meets one of them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WargearRequirements : MonoBehaviour
{
	private const string GEAR_ICON_CODE = "<sprite=8>";

	[SerializeField]
	private Image[] m_iconBackgrounds;

	[SerializeField]
	private Image[] m_icons;

	[SerializeField]
	private GameObject[] m_orSeparators;

	[SerializeField]
	private DrateLinMeshPro[] m_gearScores;

	[SerializeField]
	protected DrateLinMeshPro m_requiresText;

	public bool Refresh(InventoryItem item)
	{
		int selectedMissionIndex = UIActions_Missions.GetInstance().GetSelectedMissionIndex();
		if (selectedMissionIndex >= 0 && item != null)
		{
			int selectedChallengeIndex = UIActions_Missions.GetInstance().GetSelectedChallengeIndex();
			GameDataChallenge challenge = GameData.GetInstance().GetLevel(selectedMissionIndex).GetChallenge(selectedChallengeIndex);
			GameDataLevelEntryConditions entryConditions = challenge.GetEntryConditions();
			ItemSlot slot = item.GetSlot();
			List<ItemSlotCondition> slotConditions = entryConditions.GetSlotConditions(slot);
			if (slotConditions.Count > 0)
			{
				int i = 0;
				for (int j = 0; j < slotConditions.Count; j++)
				{
					ItemSlotCondition itemSlotCondition = slotConditions[j];
					// Conditions are alternatives: matching the subtype at or above the score of
					// any one of them is enough.
					if (item != null && item.GetSubType() == itemSlotCondition.m_subType && item.CalcGearScore() >= itemSlotCondition.m_gearScore)
					{
						return false;
					}
				}
				// Entry i needs an icon, a background, a score label and, from the second on,
				// separator i - 1; e.g. two conditions with three slots show icons 0 and 1 and
				// separator 0, then hide icon 2 and separator 1.
				for (; i < slotConditions.Count; i++)
				{
					ItemSlotCondition itemSlotCondition = slotConditions[i];
					this.m_iconBackgrounds[i].gameObject.SetActive(true);
					this.m_iconBackgrounds[i].sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSlotCondition.m_subType, true);
					this.m_icons[i].sprite = UIIcons.GetInstance().GetWargearIconSmall(itemSlotCondition.m_subType, false);
					// The score follows the same inline sprite tag that GEAR_ICON_CODE holds.
					this.m_gearScores[i].text = "<sprite=8>" + itemSlotCondition.m_gearScore.ToString();
					if (i > 0)
					{
						this.m_orSeparators[i - 1].SetActive(true);
					}
				}
				while (i < this.m_iconBackgrounds.Length)
				{
					this.m_iconBackgrounds[i].gameObject.SetActive(false);
					if (i > 0)
					{
						this.m_orSeparators[i - 1].SetActive(false);
					}
					i++;
				}
				this.m_requiresText.text = GameText.Get("STR_REQUIRES_GS");
				return true;
			}
		}
		return false;
	}
}
