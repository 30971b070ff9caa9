/*
 * Dialog that shows one item given through SetItem, which must happen before Open, because Open
 * hands the stored item to the info panel. Each button clears the stored item and closes the
 * dialog. Keep does nothing else. Equip and Scrap first act on the item through the inventory or
 * UIActions, then request a save.
 */
using UnityEngine;

public class UIDialog_SalvageItemReceived : PTUIDialogBase
{
	[SerializeField] private GameObject ItemViewRoot;
	[SerializeField] WargearItemInfoPanel ItemDetails;

	private InventoryItem m_displayedItem = null;

	public void SetItem( InventoryItem item )
	{
		m_displayedItem = item;
	}

	public override void Open()
	{
		base.Open();

		ItemViewRoot.SetActive(true);

		ItemDetails.ShowItem( m_displayedItem, WargearItemInfoPanel.TitleModes.SlotName );
	}

	public override void Close()
	{
		base.Close();
	}

	public void KeepItemButton()
	{
		if( m_displayedItem != null )
		{
			m_displayedItem = null;
		}

		Close();
	}

	public void EquipItemButton()
	{
		if( m_displayedItem != null )
		{
			GameData.GetInstance().GetInventory().EquipItem( m_displayedItem );
			
			GameData.GetInstance().RequestSaveGame();

			m_displayedItem = null;
		}

		Close();
	}

	public void ScrapItemButton()
	{
		if( m_displayedItem != null )
		{
			UIActions.GetInstance().ScrapItem( m_displayedItem );

			m_displayedItem = null;

			GameData.GetInstance().RequestSaveGame();
		}

		Close();
	}
}
