/*
 * Switches the front end between a map view and the 3D environment through the FrontEnd singleton.
 * Static flags shared by every instance of this class and its subclasses cache what is shown, so
 * FrontEnd is called only when a flag changes. Enter resets the flags. UpdateState then enables
 * the map, and hides the environment once the screen is Active. When leaving for any screen other
 * than CampaignMap or MissionDetails, BeginExit restores the environment and Exit hides the map.
 */
using UnityEngine;

public class  UIScreenBase_Map : UIFrontEndScreen
{
	//	-------------------------------------------------------------------------------
	//	system members
	protected bool				m_closeMap = false;
	
	static bool s_showingScene = true;
	static bool s_showingMap = false;
	
	protected virtual void UpdateState()
	{

		PTUIScreenState screenState = GetState();
		
		// Because bShowMap is fixed at true, the map is enabled on the first call after
		// s_showingMap is cleared, and not again.
		bool bShowMap = true;
		bool bActive = (screenState == PTUIScreenState.Active);
		
		if(s_showingMap != bShowMap)
		{
			s_showingMap = bShowMap;

			FrontEnd.GetInstance().EnableMap(s_showingMap);
		}
		
		// The environment stays visible while the screen transitions in and is hidden only once
		// the state reaches Active.
		if(s_showingScene && bActive)
		{
			s_showingScene = false;

			FrontEnd.GetInstance().EnableEnvironment(s_showingScene);
		}
		
	}
	
	public override void BeginExit(PTUIScreenActivate eScreenActivate)
	{
		PTUIScreen nextScreen = PTUIScreenManager.GetInstance().GetNextScreen();

		// Moving to CampaignMap or MissionDetails, or having no next screen, keeps the environment
		// hidden.
		if(nextScreen != null && nextScreen.GetName() != "CampaignMap" && nextScreen.GetName() != "MissionDetails")
		{
			s_showingScene = true;
			
			FrontEnd.GetInstance().EnableEnvironment(true);
		}
	}
	
	public override void Exit()
	{
		PTUIScreen nextScreen = PTUIScreenManager.GetInstance().GetNextScreen();

		if(nextScreen != null && nextScreen.GetName() != "CampaignMap" && nextScreen.GetName() != "MissionDetails")
		{
			s_showingMap = false;
			
			FrontEnd.GetInstance().EnableMap(false);
		}

		base.Exit();
	}

	protected virtual void UpdateDisplay()
    {
    }
    
	void SwitchToMap()
	{
        FrontEnd.GetInstance().EnableMap(true);
        FrontEnd.GetInstance().EnableEnvironment(false);
        
        UpdateDisplay();
	}
	
	void SwitchToMainScene()
	{
        FrontEnd.GetInstance().EnableMap(false);
        FrontEnd.GetInstance().EnableEnvironment(true);
	}
	
	public override void Enter()
    {
		base.Enter();

		m_closeMap = false;
		
		// Clearing s_showingMap makes the next UpdateState call EnableMap(true).
		s_showingMap = false;
		s_showingScene = true;
	}

    public void CloseMap()
    {
		m_closeMap = true;
	}
	
	public static void ClearMapShowing()
	{
		s_showingMap = false;
	}
}
