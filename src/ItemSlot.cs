/// <summary>
/// Types of items which can be equipped
/// </summary>
public enum ItemSlot
{
	/// <summary>
	/// None (0) means no slot. Armour slots are 1 to 6, and weapon slots are 7 to 10.
	/// </summary>
	None		= 0,
	
	Helm		= 1,
	Carapace	= 2,
	Pauldrons	= 3,
	Chest		= 4,
	Legs		= 5,
	Shield		= 6,
	
	Weapon_Gun				= 7,
  Weapon_Cannon			= 8,
  Weapon_Carapace		= 9,
  Weapon_Melee			= 10,

	/// <summary>
	/// A crate of one named item (its item id), not a slot a knight equips.
	/// </summary>
	Named					= 11,
};
