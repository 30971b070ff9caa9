using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Declares a wargear list entry type that inherits all its behaviour from InventoryItemListEntry.
/// </summary>
public class WargearItemListEntry : InventoryItemListEntry
{
}
