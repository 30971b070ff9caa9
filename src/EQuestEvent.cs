/// <summary>
/// Events that the game hands to the quest system (QuestSystem.HandleQuestEvent).
/// </summary>
public enum EQuestEvent
{
	Kill,
	Massacre,
	Mission,
	MissionChallenge,
	PatrolMission,
	PeriodicChallenge,
	CraftItem,
	OpenCrate,
	FacebookInvite,
	Complete
}
