/*
 * Loads item definitions once, from the LootSystem/ItemDatabase text asset in Resources, into a
 * dictionary keyed by each definition's id. It then serves lookups by id and uniform random picks
 * among the definitions that fit a slot, subtype, quality, level and PVP flag. Each definition
 * uses the item generator given at construction to resolve its weapon template.
 */
using System.Collections.Generic;

public class ItemDatabase
{
	ItemGenerator m_itemGenerator;

	private Dictionary<string, ItemDatabaseItem> m_items = new Dictionary<string, ItemDatabaseItem>();
 
	public ItemDatabase(ItemGenerator parent)
	{
		m_itemGenerator = parent;

		UnityEngine.TextAsset item_db =  UnityEngine.Resources.Load("LootSystem/ItemDatabase") as UnityEngine.TextAsset;
		
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		// A missing asset or malformed XML is caught here and leaves the database empty instead of
		// failing construction.
		try
		{
			doc.Load(new System.IO.StringReader(item_db.text));
		}
		catch
		{
			// File not found, get out
			return;
		}

		System.Xml.XmlNode firstNode = doc.SelectSingleNode("ItemDatabase");
		if (firstNode == null)
		{
			return;
		}

		System.Xml.XmlNodeList itemList = firstNode.SelectNodes("Item");

		foreach ( System.Xml.XmlNode xmlItem in itemList)
		{
			// Add the item to the database
			ItemDatabaseItem newItem = new ItemDatabaseItem(xmlItem as System.Xml.XmlElement, m_itemGenerator);
			// Add throws on a duplicate id, and that exception is not caught.
			m_items.Add(newItem.m_id, newItem);
		}
	}

	public ItemDatabaseItem FindItem(string itemID)
	{
		ItemDatabaseItem itemFound = null;
		
		if (m_items.TryGetValue(itemID, out itemFound))
		{
			return itemFound;
		}
		
		return null;
	}

	/// <summary>
	/// Keeps only definitions marked for random drop whose slot and PVP flag match, whose quality
	/// string lists the quality, and whose level range contains level, inclusive at both ends. A
	/// subtype other than None also needs a weapon template of that subtype. Returns null when none
	/// fit, otherwise one eligible definition chosen uniformly.
	/// </summary>
	public ItemDatabaseItem PickItem(ItemSlot slot, ItemSubType subtype, ItemQuality qual, int level, bool isPVP)
	{
		List<ItemDatabaseItem> eligible = new List<ItemDatabaseItem>();

		ItemGenerator igen = GameData.GetInstance().GetItemGenerator();

		foreach (System.Collections.Generic.KeyValuePair<string, ItemDatabaseItem> item in m_items)
		{
			ItemDatabaseItem itemd = item.Value;
			if (itemd.m_slot == slot)
			{
				if (itemd.IsPVP() == isPVP)
				{
					if (itemd.m_randomDrop && ItemGenerator.QualityInString(qual, itemd.m_qualities))
					{
						if (level >= itemd.m_minLevel && level <= itemd.m_maxLevel)
						{
							bool bEligible = true;

							if (subtype != ItemSubType.None)
							{			
								WeaponItemGeneratorTemplate weaponTemplate = igen.GetWeaponTemplate(itemd.m_template);

								bEligible = (weaponTemplate != null ? weaponTemplate.subType == subtype : false );
							}
							
							if (bEligible)
							{
								eligible.Add(itemd);
							}
						}
					}
				}
			}
		}

		if (eligible.Count == 0)
		{
            return null;
		}
		return eligible[UnityEngine.Random.Range(0, eligible.Count)];
	}


    /// <summary>
    /// Returns the live dictionary, so changes made by callers alter the database.
    /// </summary>
    public Dictionary<string, ItemDatabaseItem> GetItems()
    {
        return m_items;
    }
};
