using UnityEngine;

/// <summary>
/// One item of the item database on the testers' loot list; pressing it gives the player that
/// item at the player's level.
/// </summary>
public class DevLootItemListEntry : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_label;

	private string m_itemID = string.Empty;

	public void Init(string itemID)
	{
		m_itemID = itemID;
		m_label.text = itemID;
	}

	public void OnPressed()
	{
		GameData gameData = GameData.GetInstance();
		InventoryItem item = gameData.GetItemGenerator().GenerateNamedItem(m_itemID, gameData.GetPlayerData().GetCurrentLevel(), false);
		if (item != null)
		{
			gameData.GetInventory().AddItem(item);
			gameData.RequestSaveGame();
		}
	}
}
