using UnityEngine;

/// <summary>
/// Campaign map screen that shows the focused mission's details and keeps the map display updating
/// underneath.
/// </summary>
public class UIScreen_MissionDetails : UIScreenBase_Map
{

	// Unity Elements
	[SerializeField]
	UIMissionDetails				m_missionDetailsPanel;

	[SerializeField]
	GameObject						m_missionDetailsButtonBar;

	[SerializeField]
	Vector3							m_missionDetailsCameraOffset = Vector3.zero;

	// Local Data
	GameObject						m_missionDetailsCameraPosition;

	const string					MissionDetailsCameraName = "FEScreen_MissionDetails";
	const string					CampaignMapScreenName = "CampaignMap";

	void Awake ()
	{
	}

	public override void BeginEnter()
	{
		base.BeginEnter();

		// Make sure we have a selected mission.
		FrontEnd.GetInstance().GetMapElements().SelectFocusMission();
		// Read during BeginEnter, when the outgoing screen is still the one being left.
		string outgoingScreenName = PTUIScreenManager.GetInstance().GetOutgoingScreen().GetName();
		// Only show xp earned from completion if we are coming from campaign map.
		bool showEarnedXP = outgoingScreenName == CampaignMapScreenName;
		// Refresh the Mission Details
		m_missionDetailsPanel.Refresh(true, showEarnedXP);

		
	}

	public override void Process( float timeStep )
	{
		if(m_eScreenState == PTUIScreenState.Active)
		{	
			// Leaderboard profile requests and button state are updated only while the screen is
			// Active, not during transitions.
			m_missionDetailsPanel.GetLeaderboardPanel().ProcessKnightProfileRequests();		
			m_missionDetailsPanel.UpdateLeaderboardButtonState();
		}
	}

	void Update ()
	{
		UpdateState();
		
		// update map display
		MapElements elements = FrontEnd.GetInstance().GetMapElements();
		elements.UpdateMapDisplay();

	}
}
