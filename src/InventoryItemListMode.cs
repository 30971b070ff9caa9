/// <summary>
/// Bit mask flags that represent the behaviour of the <see cref="InventoryItemList"/>.
/// The compound members combine the single flags into the modes used by the different screens.
/// </summary>
public enum InventoryItemListMode
{
	// Flags

	RequirementsWarning			= 0x00000001,		// Should the 'level too low' warning show when an equipped item fails to meet the requirements?
	/// <summary>
	/// Only single-bit values may be used as flags. 0x8 is skipped, so don't assume the bits run
	/// without a gap.
	/// </summary>
	ScrappingAllowed			= 0x00000002,		// If 'scrapping allowed' is set, the scrap button will appear on entries.
	DisplayNew					= 0x00000004,		// Can 'new' overlays be shown?
	ShowComparisonArrows		= 0x00000010,		// Show 'comparison' arrows that tell the player if an item will give them an upgrade or downgrade.
	ShowUpgradeDots				= 0x00000020,		// Show 'upgrade level' dots, that tell the player if an item has been upgraded or not.
	ShowCategories				= 0x00000040,		// Show categories in list.
	ShowUpgradesCategory		= 0x00000080,		// Show the upgrades category, where appropriate.
	/// <summary>
	/// Test flags with (mode &amp; Flag) != 0. The compound modes below set several bits at once,
	/// so comparing with == fails.
	/// </summary>
	HighlightSelected			= 0x00000100,		// Does the currently selected item entry show up differently in the list?

	// Compounds

	WargearNoRequirements		= ScrappingAllowed |
								  DisplayNew |
								  ShowComparisonArrows |
								  ShowUpgradeDots,
								  
	/// <summary>
	/// This equals WargearNoRequirements plus RequirementsWarning: 0x37 against 0x36.
	/// </summary>
	WargearWithRequirements		= RequirementsWarning |
								  ScrappingAllowed |
								  DisplayNew |
								  ShowComparisonArrows |
								  ShowUpgradeDots,

	/// <summary>
	/// Rewards is 0, which means no flag is set. A plain list with no scrap, no 'new' overlay and
	/// no arrows.
	/// </summary>
	Rewards						= 0,
	
	/// <summary>
	/// Crafting is 0x46.
	/// </summary>
	Crafting					= ScrappingAllowed |
					  			  DisplayNew |
					  			  ShowCategories,

	UpgradingForRequirements	= ScrappingAllowed |
								  DisplayNew |
								  ShowUpgradeDots |
								  ShowCategories |
								  ShowUpgradesCategory |
								  HighlightSelected,

	/// <summary>
	/// This mode has no categories and no upgrade dots, unlike UpgradingForRequirements (0x1E6).
	/// Its value is 0x106.
	/// </summary>
	UpgradingForSpecificRequirement = ScrappingAllowed |
									  DisplayNew |
									  HighlightSelected,

	UpgradingNoRequirements		= ScrappingAllowed |
								  DisplayNew |
								  ShowUpgradeDots |
								  ShowCategories |
								  HighlightSelected
}
