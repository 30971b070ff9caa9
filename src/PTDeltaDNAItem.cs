/*
 * Holds one item entry as a name, a type string and an integer amount, each readable and writable
 * through its own property.
 */
using UnityEngine;

public class PTDeltaDNAItem
{
	private string m_itemName;
	private string m_itemType;
	private int    m_itemAmount;


	/// <summary>
	/// Leaves the name and type null and the amount at zero.
	/// </summary>
	public PTDeltaDNAItem(){}

	public PTDeltaDNAItem(string name, string type, int amount )
	{
		m_itemName = name;
		m_itemType = type;
		m_itemAmount = amount;
	}

	public string ItemName { get { return m_itemName; } set { m_itemName = value; } }
	public string ItemType { get { return m_itemType; } set { m_itemType = value; } }
	public int ItemAmount { get { return m_itemAmount; } set { m_itemAmount = value; } }

}
