/*
 * Drives the front-end settings screen. On entry it sets the music, sound-effect, voice and
 * damage-text toggles from saved settings, and shows the player ID and version text. Each toggle
 * action calls UIActions and then re-reads the setting, so the sprite always matches the stored
 * value. The game is saved when the screen begins to exit. Opening the FAQ sets a flag, and the
 * next return from background queues the satisfaction dialog once and clears that flag.
 */
using UnityEngine;

/// <summary>
/// UIScreen_Settings is the class for display new settings ui screen
/// </summary>
public class UIScreen_Settings : UIFrontEndScreen
{
	[SerializeField] protected PTUIDialogDefinition m_ReviewSystemNotAvailableDialogDef = null;
	[SerializeField] protected PTUIDialogDefinition m_supportDialogDef = null;

	[SerializeField] protected PTSpriteToggle m_musicSpriteToggle = null;
	[SerializeField] protected PTSpriteToggle m_SFXSpriteToggle = null;
	[SerializeField] protected PTSpriteToggle m_VOSpriteToggle = null;
	[SerializeField] protected PTSpriteToggle m_DamageTextSpriteToggle = null;

	[SerializeField] protected DrateLinMeshPro m_playerIDText = null;
	[SerializeField] protected DrateLinMeshPro m_gameVersionText = null;

	[SerializeField] protected UINavButton m_restorePurchaseBtn = null;

	// Debug Stuff
	[SerializeField] protected DrateLinMeshPro m_debugInfoText = null;

	[SerializeField] protected PTUIDialogDefinition m_helpSatisfactionDialog = null;

	/// <summary>
	/// Set by OpenFaqPageAndSetupSatisfactionDialog and read in OnApplicationPause when the app
	/// resumes, so the dialog shows after the player comes back from the FAQ link.
	/// </summary>
	private bool m_needToShowSatisfactionDialog = false;

	#region PTUIScreen lifecycle
	/// <summary>
	/// InternalEnter is called before PTUIScreen go into enter state and after navigated by other screen
	/// </summary>
	public override void InternalEnter( PTUIScreenActivate eScreenActivate ) 
	{
		base.InternalEnter( eScreenActivate );

		// Refreshes every toggle from the saved settings each time the screen is entered, because
		// the values may have changed elsewhere.
		Update_Music_Button();
		Update_SFX_Button();
		Update_VO_Button();
		Update_CombatDamageText_Button();

		ShowPlayerID();
		ShowGameVersion();

		m_debugInfoText.gameObject.SetActive(false);
	}

	public override void Process( float fTimeStep ) 
	{
		base.Process( fTimeStep );

		// Checked every frame, so the restore button re-enables as soon as a restore in progress
		// finishes.
		m_restorePurchaseBtn.SetInteractable( !UIActions.GetInstance().IsRestorePurchasesInProgress() );
	}


	#endregion
	#region UnityEngine.MonoBehaviour
	// OnApplicationPause is called when user send to background/foreground (like press home button), but not on load
	private void OnApplicationPause( bool pauseStatus )
	{
		// Only a resume (pauseStatus false) can show the dialog. Clearing the flag after queueing
		// keeps later resumes from showing it again.
		if( pauseStatus == false )
		{
			if( m_needToShowSatisfactionDialog )
			{
				PTUIDialogManager.QueueDialog( m_helpSatisfactionDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f );
				m_needToShowSatisfactionDialog = false;
			}
		}
	}
	#endregion
	#region PTUIScreen lifecycle - Exit
	public override void InternalBeginExit( PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen )
	{
		base.InternalBeginExit( eScreenActivate, nextScreen );

		// Saves on every exit, so toggle changes made on this screen are written out.
		GameData.GetInstance().SaveGameNow();
	}
	#endregion
	#region Sound ON/OFF
	private void Update_SFX_Button()
	{
		float volume = GameData.GetInstance().GetSettings().SfxVolume;
		m_SFXSpriteToggle.Toggle( volume > 0 );
	}

	private void Update_Music_Button()
	{
		float volume = GameData.GetInstance().GetSettings().MusicVolume;

		// Don't change in-game music button if external audio is playing (spotify etc...)
		if( ExternalAudioHandler.Active == true )
		{
			// While external audio is active the button is forced to show off, whatever the stored
			// music volume.
			volume = 0.0f;
		}

		m_musicSpriteToggle.Toggle( volume > 0 );
	}
	
	private void Update_VO_Button()
	{
		float volume = GameData.GetInstance().GetSettings().VOVolume;
		m_VOSpriteToggle.Toggle( volume > 0 );
	}

	private void Update_CombatDamageText_Button()
	{
		bool enabled = GameData.GetInstance().GetSettings().CombatDamageTextEnabled;
		m_DamageTextSpriteToggle.Toggle(enabled);
	}

	/// <summary>
	/// Each toggle handler changes the setting through UIActions first and then redraws from the
	/// stored value, so the sprite follows the actual result.
	/// </summary>
	public void ToggleSFX()
	{
		UIActions.GetInstance().ToggleSFX();
		Update_SFX_Button();
	}

	public void ToggleMusic()
	{
		UIActions.GetInstance().ToggleMusic();
		Update_Music_Button();
	}

	public void ToggleVO()
	{
		UIActions.GetInstance().ToggleVO();
		Update_VO_Button();
	}

	public void ToggleCombatDamageText()
	{
		UIActions.GetInstance().ToggleCombatDamageText();
		Update_CombatDamageText_Button();
	}

	// Warn the user that the review system is not available on their device
	public void ShowReviewSystemNotAvailableDialog()
	{
		PTUIDialogManager.QueueDialog( m_ReviewSystemNotAvailableDialogDef, PTUIDialogManager.BackgroundMode.Blur, 0 );
	}

	public void TriggerNetworkServicesErrorDialog()
	{
		PTUIDialogDefinition dialogDef = PTUIDialogManager.GetListedDialogDef("DialogDef_GameCenterDisabled");
		// The dialog is looked up by name, and nothing is queued if no definition is listed.
		if( dialogDef != null)
			PTUIDialogManager.QueueDialog(dialogDef, PTUIDialogManager.BackgroundMode.Blur, 0);
	}

	private void ShowPlayerID()
	{
		// The ID line is shown only when the back end reports a login, and is hidden otherwise.
		if ( BackEnd.GetInstance().IsGameSparksLoggedIn )
		{
			m_playerIDText.enabled = true;
			m_playerIDText.text = "PlayerID: " + BackEnd.GetInstance().GameSparksUserID;
		}
		else
		{
			m_playerIDText.enabled = false;
		}
	}

	private void ShowGameVersion()
	{
		string gameVersionStr = "x.x";
		gameVersionStr = PTVersionNumber.GetCurrentVersionNumber().ToString();

		// Shows the version number and the bundle version together in the form "v<version> -
		// <bundle>".
		m_gameVersionText.text = "v" + gameVersionStr + " - " + PTSettings.GetInstance().BundleVersion;
	}

    public void OpenFaqPageAndSetupSatisfactionDialog()
    {
        m_needToShowSatisfactionDialog = true;

        UIActions.GetInstance().LinkOutToFAQ();
    }

	public void OnHelpSatisfactionNo()
	{
        Analytics.GetCastedInstance().RecordEvent_Support( Analytics.ESupportType.FAQ, "No" );
	}

	public void OnHelpSatisfactionYes()
	{
        Analytics.GetCastedInstance().RecordEvent_Support( Analytics.ESupportType.FAQ, "Yes" );
	}

	#endregion
}
