/// <summary>
/// This interface is shared between various classes that work with the <see cref="InventoryItemList"/> and its entries,
/// to handle the events raised by the entries.
/// </summary>
public interface IInventoryItemListParent
{
	/// <summary>
	/// When an item has been drag-equipped
	/// </summary>
	void OnItemDragEquipped( InventoryItemListEntry entry );

	/// <summary>
	/// When an item has been deselected
	/// </summary>
	void OnItemDeselected( InventoryItemListEntry entry );

	/// <summary>
	/// When an item has begun to be scrapped
	/// </summary>
	void OnItemScrapStart( InventoryItemListEntry entry );

	/// <summary>
	/// When an item has been actually scrapped
	/// </summary>
	void OnItemScrapped( InventoryItemListEntry entry );

	/// <summary>
	/// When an item has been selected
	/// </summary>
	void OnItemSelected( InventoryItemListEntry entry );
	
	/// <summary>
	/// When an item has begun to be dragged by the player
	/// </summary>
	void OnItemDragStart( InventoryItemListEntry entry );

	/// <summary>
	/// When an item has been dragged completely
	/// </summary>
	void OnItemDragEnd( InventoryItemListEntry entry );
}
