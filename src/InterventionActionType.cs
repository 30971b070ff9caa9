// All the kinds of interventions that can happen

public enum InterventionActionType
{
	// Popups
	PopupMessage = 0,

	// By definition popups
	ShowDialog_DefinitionName = 1,

	// Generic popups
	ShowDialog_RuntimeName = 2,

	// Jumps
	JumpToScreen = 3,

	// Jump backs
	JumpBackToScreen = 4,

	// Music
	PlayMusic = 5,

	// Missions
	SetSelectedMission = 6,

	// Mission and force combined
	SetSelectedMissionAndForce = 7,

	// Locked chapter gate handling
	GoToNextLockedChapterGate = 8,

	// Go rating the game
	GoToAppStoreRating = 9,

	// No action
	NoAction = 10,
}
