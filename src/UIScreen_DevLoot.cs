/*
 * Builds a scrollable list with one entry per item in the item database, each initialised with the
 * item's database key. The list is built once, on the first Enter, by cloning a template entry
 * under the template's parent. A button on the screen switches to the dev menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIScreen_DevLoot : UIScreen
{
	public DevLootItemListEntry m_ListEntryTemplate;
	private List<DevLootItemListEntry> m_ListEntries = new List<DevLootItemListEntry>();

	public override void BeginEnter()
	{
		// Need to force the camera because we might be alt-tabbing into this
		FrontEnd.GetInstance().ChangeCamera("Default", false);
	}

	public override void Enter()
	{
		// Later visits reuse the entries already built.
		if (0 == m_ListEntries.Count)
			InitItemList();
	}

	public void DevMenuButtonPressed()
	{
		PTUIScreenManager.ActivateScreen("DevMenu", PTUIScreenActivate.Normal);
	}

	private void InitItemList()
	{
		GameData gameData = GameData.GetInstance();
		ItemDatabase itemDatabase = gameData.GetItemGenerator().GetItemDatabase();
		Dictionary<string, ItemDatabaseItem> dictItems = itemDatabase.GetItems();

		// The template stays hidden. Clones are made active only after they have all been created.
		m_ListEntryTemplate.gameObject.SetActive(false);
		foreach(KeyValuePair<string, ItemDatabaseItem> itemsPair in dictItems)
		{
			GameObject gameObject = GameObject.Instantiate(m_ListEntryTemplate.gameObject);
			gameObject.transform.SetParent(m_ListEntryTemplate.transform.parent);
			gameObject.transform.localScale = m_ListEntryTemplate.transform.localScale;
			gameObject.transform.localPosition = Vector3.zero;

			DevLootItemListEntry itemListEntry = gameObject.GetComponent<DevLootItemListEntry>();
			m_ListEntries.Add(itemListEntry);
			// The entry is initialised with the dictionary key, not the item object.
			itemListEntry.Init(itemsPair.Key);
		}

		for(int i = 0; i < m_ListEntries.Count; i++)
		{
			m_ListEntries[i].gameObject.SetActive(true);
		}
	}
}
