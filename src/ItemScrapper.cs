using UnityEngine;

/// <summary>
/// The scrapping effect shown over an inventory list entry while it is being scrapped.
/// </summary>
public class ItemScrapper : MonoBehaviour
{
	[SerializeField]
	private GameObject m_scrapEffect;

	public void Begin(InventoryItemListEntry entry)
	{
		m_scrapEffect.transform.position = entry.transform.position;
		m_scrapEffect.SetActive(true);
	}

	public void End()
	{
		m_scrapEffect.SetActive(false);
	}
}
