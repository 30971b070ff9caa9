using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Warns that leaving the mission loses the loot found in it, showing a crate for each lost item.
/// Its definition's confirm button carries out the restart or the quit the player asked for.
/// </summary>
public class UIDialog_LootReviveNag : PTUIDefaultDialog
{
	[SerializeField]
	private LostLootItem m_lootItemTemplate;

	[SerializeField]
	private GameObject m_lootList;

	[SerializeField]
	private DrateLinMeshPro m_lootCount;

	public void SetUp(List<InventoryItem> items, ELootNagLocation location, ELootNagFunction function)
	{
		m_lootItemTemplate.gameObject.SetActive(false);
		PTUIObjectListHelper.RepopulateObjectList(items.Count, m_lootItemTemplate.gameObject, m_lootList);
		for (int i = 0; i < items.Count; i++)
		{
			m_lootList.transform.GetChild(i).GetComponent<LostLootItem>().SetQuality(items[i].GetQuality());
		}

		m_lootCount.text = items.Count.ToString();
	}
}
