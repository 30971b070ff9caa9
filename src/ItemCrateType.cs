public enum ItemCrateType
{
	Weapon,			// This crate is delivering Weapons
	Armor,			// This crate is delivering Armour
	Bonus,			// This crate is delivering BonusMaterials
	Crafted,		// This crate is delivering a crafted item
	QuestReward,	// This crate is a quest reward
	Supply,			// This crate is guaranteed to contain a supply: ore or item
	SalvagedOre,	// This crate is from the salvage team
	/// <summary>
	/// Invalid sits in the middle of the list. DailyReward and ValourChest come after it, so don't
	/// treat Invalid as an end marker.
	/// </summary>
	Invalid,		// Not a valid crate type
	DailyReward,	// This crate is a daily reward
	ValourChest,	// Valour store chest
}
