/// <summary>
/// Icons for wargear advisor actions; the value indexes UIIcons' advisor action list.
/// </summary>
public enum EWargearAdvisorActionIcon
{
	CampaignMapMissions,
	CampaignMapPatrols,
	LockedChapter,
	SupplyDrop
}
