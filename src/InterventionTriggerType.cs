// All the kinds of things that can trigger an intervention

public enum InterventionTriggerType
{
	// When a mission has been completed
	MissionCompleted = 0,
	
	// When a new mission has been unlocked
	MissionUnlocked,
	
	// When a new mission has been selected
	MissionSelected,
	
	// Chapter completion
	ChapterCompleted,
	
	// Chapter unlock
	ChapterUnlocked,
	
	// Chapter selected
	ChapterSelected,
	
	// Chapter not selected
	ChapterNotSelected,
	
	// Chapter gate lockedness
	ChapterGateLocked,
	
	// Level too low to equip for
	PlayerLessThanRequiredLevel,
	
	// Not a VIP
	VIP,
	
	// Not on facebook
	Facebook,
	
	// Not on twitter
	Twitter,
	
	// Not receiving game notifications
	ReceiveUpdates,
	
	// Crafting items available
	CraftingItemsAvailable,
	
	// An item slot (not an item) has been selected for crafting
	ItemSlotSelected,
	
	// An item slot (not an item) has been deselected
	ItemSlotNotSelected,
	
	// An item has been selected for crafting
	ItemSelected,
	
	// An item has been deselected
	ItemNotSelected,
	
	// An item's actually been equipped
	ItemEquipped,
	
	// No more free crafting slots available
	CraftingSlotsFilled,
	
	// Crafting not unlocked because not high enough level
	CraftingLevelBelowThreshold,
	
	// Structural integrity is below a certain threshold
	StructuralIntegrityBelowThreshold,

	// This item is heavily recommended to see before continuing
	SupplyRunNotSeen,
	
	// This item will unlock the player's first supply run and they should be guided to it
	SupplyRunFirstTime,

	// Has any regular supply runs
	SupplyRunMode_Regular,

	// Has any valor supply runs
	SupplyRunMode_Valor,

	// No player name set
	NameNotEntered,
		
	// Gear score is sufficient for a particular mission
	GearScoreOKForMission,
		
	// Gear score is NOT sufficient for a particular mission
	GearScoreNotOKForMission,
		
	// Can use the auto equip functionality to equip fully for a given mission
	CanAutoEquipFullyForMission,
		
	// Cannot use the auto-equip functionality for a full load-out for a mission
	CannotAutoEquipFullyForMission,

	// Salvage team can't be used
	SalvageTeamNotAvailable,

	// Is the intervention done?
	InterventionDone,

	// Is the intervention not done?
	InterventionNotDone,

	// Has low items
	LowItems,

	// Has low ore
	LowOre,

	// Has low XP
	LowXP,

	// Revive available
	ReviveAvailable,

	// Is the inventory not full?
	InventoryNotFull,

	// Has an item been crafted, but the player didn't take it?
	CraftedItemReady,

	// Is there no crafted item waiting to be taken?
	CraftedItemNotReady,

	// Is the crafting pipeline in progress?
	CraftPipelineInProgress,

	// Is the crafting pipeline not in progress?
	CraftPipelineNotInProgress,

	/// <summary>
	/// This member has no comment of its own. It tests whether a craft item type is currently
	/// selected.
	/// </summary>
	IsCraftItemTypeSelected,

	// Has an active deal been bought?
	DealActive,

	// Has an active deal expired?
	DealExpired,

	// Player can start upgrading
	UpgradesUnlocked,

	// Mission requires an upgrade
	UpgradeRequiredForMission,

	// In the forge, upgrades mode
	ForgeModeUpgrading,

	// In the forge, forging mode
	ForgeModeForging,

	// Player can scrap obsolete gear
	ScrappingUnlocked,

	// Something is going on in the Events section
	EventsAvailable,

	// Has a Supply Drop been claimed
	SupplyDropClaimed,
	
	// Flag
	InterventionFlagActive,
	
	// Flag
	InterventionFlagNotActive,

	// Always
	Check_Always,
	
	// Is an existing customer
	ExistingCustomer,
	
	// Is not an existing customer
	NotExistingCustomer,

	// Multiplayer
	EventIsMultiplayer,

	// Single/Multi player specific conditions
	IAPUnlocked,
	/// <summary>
	/// MultiplayerUnlocked and MultiplayerAvailable are separate checks: one is progress, the other
	/// is the current service state.
	/// </summary>
	MultiplayerUnlocked,
	MultiplayerAvailable,
	MultiplayerBattlesEntered,
	MultiplayerBattlesWon,
	MultiplayerBattlesLost,
	MultiplayerTutCompleted,

	// Has the Valor chest been claimed?
	ValorChestClaimed,
	/// <summary>
	/// ValorChestDataAvailable lets a trigger wait for the chest data before ValorChestClaimed can
	/// be tested.
	/// </summary>
	ValorChestDataAvailable,

	// Platform-specific settings
	HoldLCtrl,
	/// <summary>
	/// These platform checks are negative, so a trigger passes on every platform except the one
	/// named.
	/// </summary>
	PlatformNotFacebookGameroom,
	PlatformNotTVOS,
};
