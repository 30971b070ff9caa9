using UnityEngine;

/// <summary>
/// One item of the item database on the testers' loot list, labelled with its ID.
/// </summary>
public class DevLootItemListEntry : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_label;

	public void Init(string itemID)
	{
		m_label.text = itemID;
	}
}
