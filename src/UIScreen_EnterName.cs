/*
 * Runs the knight name screen in two modes chosen by a static flag: first-time entry and renaming.
 * In first-time mode the main elements stay hidden until a dialog has opened and then closed,
 * tracked each frame by a small state machine in Update; renaming shows them at once and keeps the
 * old name so it can be restored. Leaving the screen either clears the rename flag or, for
 * first-time entry, marks name entry done, sets the customise screen mode to NoExit and logs an
 * analytics event with the name.
 */
using UnityEngine;

public class UIScreen_EnterName : UIFrontEndScreen
{
	//=========================================================================
	
	private enum State
	{
		/// <summary>
		/// Steps through in order: waiting for a dialog to appear, waiting for it to go away, then
		/// nothing more to do.
		/// </summary>
		WaitFirstPopupsOpen,
		WaitFirstPopupsClose,
		Done
	}
	
	//=========================================================================
	
	[SerializeField] private GameObject m_hiddenElements;
	[SerializeField] private KnightNameInput m_knightNameInput;
	[SerializeField] private GameObject m_buttonsFirstTime;
	[SerializeField] private GameObject m_buttonsRename;

	//=========================================================================

	static bool s_isRenaming = false;
	
	/// <summary>
	/// Set by Enter and advanced only by Update.
	/// </summary>
	State m_state;
	
	/// <summary>
	/// Captured on entering in rename mode and written back by CancelRename.
	/// </summary>
	string m_prevName = string.Empty;
	
	//=========================================================================

	public static void SetIsRenaming()
	{
		// Must be called before the screen is entered; Enter reads the flag and Exit clears it.
		s_isRenaming = true;
	}	
	
	//-------------------------------------------------------------------------
	public override void Enter()
	{
		// Exactly one of the two button sets is shown, chosen by the rename flag.
		m_buttonsFirstTime.SetActive(!s_isRenaming);
		m_buttonsRename.SetActive(s_isRenaming);

		if(s_isRenaming)
		{
			// Keeps the current name so a cancelled rename can put it back.
			m_prevName = GameData.GetInstance().GetPlayerData().GetKnightName();
			m_hiddenElements.SetActive(true);
			m_state = State.Done;
		}
		else
		{
			// Hidden until the first popups have come and gone; if no dialog ever opens they stay
			// hidden.
			m_hiddenElements.SetActive(false);
			m_state = State.WaitFirstPopupsOpen;
		}
	}
	
	//-------------------------------------------------------------------------
	void Update()
	{
		// With interventions disabled no popups are expected, so the elements are shown at once
		// and the state machine is skipped.
		if(GameData.GetInstance().InterventionsDisabled)
		{
			m_hiddenElements.SetActive(true);
			return;
		}

		switch(m_state)
		{
		// Waits for a dialog to become active before watching for it to close.
		case State.WaitFirstPopupsOpen:
			if (PTUIDialogManager.IsDialogActive())
			{
				m_state = State.WaitFirstPopupsClose;
			}
			break;
			
		// Once no dialog is active the elements are revealed and the state stops changing.
		case State.WaitFirstPopupsClose:
			if (!PTUIDialogManager.IsDialogActive())
			{
				m_hiddenElements.SetActive(true);
				m_state = State.Done;
			}
			break;

		case State.Done:
			break;
		}
	}

	//=========================================================================

	public void CancelRename()
	{
		// Restores the name captured on entering, then runs the same back end name check as
		// accepting.
		GameData.GetInstance().GetPlayerData().SetKnightName( m_prevName );
		BackEnd.GetInstance().CheckForUserNameUpdate(false);
		UIActions.GetInstance().GoToPreviousScreen();
	}
	
	//-------------------------------------------------------------------------
	public void AcceptRename()
	{
		// Navigates back before saving; the save happens only if GameData reports one is needed.
		BackEnd.GetInstance().CheckForUserNameUpdate(false);
		UIActions.GetInstance().GoToPreviousScreen();
		GameData.GetInstance().SaveGameIfRequired();
	}

	//=========================================================================
	
	//-------------------------------------------------------------------------
	public override void Exit()
	{
		// Renaming just clears the flag so the next entry runs in first-time mode.
		if(s_isRenaming)
		{
			s_isRenaming = false;
		}
		else
		{
			// First-time exit marks name entry as done on the player data.
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			playerData.SetDoneNameEntry();

			// After the first name entry the customise screen is set to a mode with no exit.
			UIActions.GetInstance().SetCustomiseScreenMode(CustomiseScreenMode.NoExit);
			Analytics eventLog = Analytics.GetCastedInstance();
			eventLog.RecordEvent_NameUpdated(playerData.GetKnightName());
		}

		// The base exit runs last, after the mode-specific handling.
		base.Exit();

	}
}
