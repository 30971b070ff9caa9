/*
 * Hosts the knight profile screen, which has two tabs: the player's own knight and a friends list.
 * The chosen tab is kept in a static flag, so the screen reopens on the tab used last. Enter
 * resets the wargear and mission state and enables the wargear and crafting buttons only when both
 * tutorials are done. Process rechecks the login and photo-sharing buttons every frame. It also
 * handles pending friend profile requests while the screen is active, and refreshes the friends
 * list once per second of step time while that tab is showing.
 */
using UnityEngine;

public class UIScreen_ViewKnight : UIFrontEndScreen
{
	[SerializeField]
	GameObject					m_yourKnightRoot;			// reference set in editor.
	[SerializeField]
	GameObject					m_yourFriendsRoot;			// reference set in editor.

	[SerializeField]
	KnightProfileBasicInfo		m_socialInfo;				// reference set in editor.
	[SerializeField]
	KnightProfileBasicInfo		m_antisocialInfo;			// reference set in editor.

	[SerializeField]
	KnightProfileStatsPanel		m_statsPanel;				// reference set in editor.

	[SerializeField]
	FriendsListPanel			m_friendsListPanel;			// reference set in editor.

	[SerializeField]
	UINavButton					m_inviteButton;				// reference set in editor.
	[SerializeField]
	UINavButton					m_friendsButton;			// reference set in editor.
	[SerializeField]
	UINavButton					m_wargearButton;			// reference set in editor.
	[SerializeField]
	UINavButton					m_craftingButton;			// reference set in editor.
	[SerializeField]
	UINavButton					m_shareSnapshotButton;		// reference set in editor.
	
	[SerializeField]
	Crafting_ItemsToCollectNotification m_craftingNotification; // reference set in editor.
	[SerializeField]
	Customise_NewItemsUnlocked			m_customisingNotification;  // reference set in editor.

	[SerializeField]
	UINavButton					m_fbButtonLoginBtn;			// reference set in editor.

	static bool					s_bViewingFriends			= false;

	const float					k_refreshFriendsListPeriod	= 1.0f;

	/// <summary>
	/// Counts down only while the friends tab is shown and keeps its remainder when the tab
	/// changes, so the first refresh after switching back can come early.
	/// </summary>
	float						m_refreshFriendsListTimer	= k_refreshFriendsListPeriod;

	public override void Enter()
	{
		RefreshButtonStates();

		RefreshView(s_bViewingFriends);

		WargearTutorialsChecker.UpdateTutorialFlags();

		// Passing -1 sets no current mission when the screen opens.
		UIActions_Missions.GetInstance().SetCurrentMission(-1);

		UIActions.GetInstance().SetWargearScreenMode( WargearScreenMode.Normal );

		FrontEnd.GetInstance().GetWargearAdvisor().Deactivate();

		// Both tutorials must be complete; if either is unfinished, both buttons stay
		// non-interactive.
		bool buttonsEnabled = WargearTutorialsChecker.IsWargearDetailEquipTutorialComplete() && WargearTutorialsChecker.IsCraftingTutorialComplete();
		
		m_wargearButton.SetInteractable( buttonsEnabled );
		m_craftingButton.SetInteractable( buttonsEnabled );
		
		m_craftingNotification.Refresh();
		m_customisingNotification.Refresh();

		base.Enter();
	}

	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);
		RefreshButtonStates();
		
		if (m_eScreenState == PTUIScreenState.Active)
		{
			m_friendsListPanel.ProcessKnightProfileRequests();
		}
		
		if (s_bViewingFriends)
		{
			m_refreshFriendsListTimer -= fTimeStep;
			if (m_refreshFriendsListTimer <= 0.0f)
			{
				m_refreshFriendsListTimer = k_refreshFriendsListPeriod;
				RefreshYourFriendsView();
			}
		}
	}

	private void RefreshButtonStates()
	{
		// Invite and Facebook login are exclusive: exactly one of the two buttons is active at a
		// time.
		bool isLoggedIn = PTFacebookInterface.GetInstance().IsLoggedIn();
		
		m_inviteButton.gameObject.SetActive(isLoggedIn);
		m_fbButtonLoginBtn.gameObject.SetActive(!isLoggedIn);

		// Photo sharing stays hidden unless the server setting is present and true, since the
		// default is false.
		bool isPSEnabled = ServerSettingsInterface.GetInstance().GetBool("Sharing.PhotoSharing", false);
		m_shareSnapshotButton.gameObject.SetActive(isPSEnabled);
	}

	public void ShowYourKnightPressed()
	{
		s_bViewingFriends = false;
		RefreshView(s_bViewingFriends);
	}

	public void ShowYourFriendsPressed()
	{
		s_bViewingFriends = true;
		RefreshView(s_bViewingFriends);
	}

	private void RefreshView (bool friends)
	{
		if (friends)
		{
			RefreshYourFriendsView();
		}
		else
		{
			RefreshYourKnightView();
		}

		m_yourKnightRoot.SetActive(!friends);
		m_yourFriendsRoot.SetActive(friends);
	}

	public void RefreshYourKnightView()
	{
		// The social name replaces the local name only when the backend reports a login and
		// returns a name different from the local one. Otherwise the simpler info panel shows,
		// given the local name twice.
		bool hasSocialName = false;
		
		string localName = GameData.GetInstance().GetPlayerData().GetKnightName();
        string socialName = localName;
        if ( BackEnd.GetInstance().IsGameSparksLoggedIn )
        {
            socialName = BackEnd.GetInstance().GetPlayerSocialName(true);
            hasSocialName = (socialName != localName);
        }

		if (hasSocialName)
		{
			m_antisocialInfo.gameObject.SetActive(false);
			m_socialInfo.gameObject.SetActive(true); 
			m_socialInfo.ShowPlayer(localName, socialName);
		}
		else
		{
			m_socialInfo.gameObject.SetActive(false);
			m_antisocialInfo.gameObject.SetActive(true);
			m_antisocialInfo.ShowPlayer(localName, socialName);
		}

		// Null arguments are passed when showing the player's own knight; this is the only call
		// here that fills the stats panel.
		m_statsPanel.PopulateStatsPanel(null, null);
	}

	private void RefreshYourFriendsView()
	{
		m_friendsListPanel.Refresh();
	}

	public override void Exit()
	{
		base.Exit();
	}

	public void GoToCrafting()
	{
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		// The wargear advisor's requirement is cleared before crafting opens in Normal mode with
		// no slot, so no earlier slot carries over.
		wargearAdvisor.ChangeCurrentRequirement(ItemSlot.None, false);

		UIScreen_Crafting.SetEntryMode( CraftingScreenMode.Normal, ItemSlot.None );
		UIActions.GetInstance().GoToScreen("Crafting");
	}

	public void RenameKnight()
	{
		// The renaming flag is set before navigating to EnterName, so the flag is in place when
		// that screen is opened.
		UIScreen_EnterName.SetIsRenaming();
		UIActions.GetInstance().GoToScreen("EnterName");
	}

	public void ArPhotoModeAccessedAnalyticsEvent()
	{					
		// The string argument tags which button opened photo mode.
		Analytics.GetCastedInstance().RecordEvent_PhotoModeEntered( "ViewKnightPhotoButton" );
	}
}
