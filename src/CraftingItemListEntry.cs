/*
 * Adds no members, so it behaves exactly like its base inventory list entry.
 */
using UnityEngine;

public class CraftingItemListEntry : InventoryItemListEntry
{
}
