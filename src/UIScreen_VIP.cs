/*
 * Shows the player's VIP status. Below the top level it shows a title for the next level and a tip
 * that changes every ten seconds, with yes and no buttons. At the top level, or when the player
 * has just gained a level, it shows a thank-you message with an OK button. Enter reads the level
 * and the new-VIP flag once and fills the texts. Update then rotates the tip and rewrites it every
 * frame while the screen is in tip mode. Exit clears the new-VIP flag, so the next entry shows
 * tips again unless the top level is reached.
 */
using UnityEngine;

public class UIScreen_VIP : UIFrontEndScreen
{
	[SerializeField]
	DrateLinMeshPro m_title; // reference set in editor.

	[SerializeField]
	DrateLinMeshPro m_message; // reference set in editor.

	[SerializeField]
	DrateLinMeshPro m_collected; // reference set in editor.

	[SerializeField]
	PTUIScreenButton m_yesButton; // reference set in editor.

	[SerializeField]
	PTUIScreenButton m_noButton; // reference set in editor.

	[SerializeField]
	PTUIScreenButton m_okButton; // reference set in editor.

	[SerializeField]
	VIPBenefitsList[] m_benefitsLists; // reference set in editor.

	[SerializeField]
	UnityEngine.UI.Image m_vipIconBG;

	private const float TipTimer = 10.0f;
	private float m_timer;

	private bool m_displayNewVIP;
	private int m_currentVIPLevel;

	private const int NUMBER_TIPS = 3;
	private int m_tipIndex = 1;

	public override void Enter ()
	{
		// Store the screen that will be reverted to on back of this new screen
		UIActions.GetInstance().StoreScreenPriorToVIP();
		
		m_currentVIPLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
		m_displayNewVIP = GameData.GetInstance().GetPlayerData().GetNewVIP();

		// Levels index VIPBens, so the top level is Count-1. With four entries, levels 0 to 2 show
		// tips, for example level 1 shows STR_BECOME_A_VIP_2, and level 3 shows the last-level
		// thanks.
		if( !m_displayNewVIP && m_currentVIPLevel  < CoreValues.Get().VIPBens.Count-1)
		{
			// Display the tip
			int nextVipLevel = m_currentVIPLevel+1;
			m_title.text = GameText.Get("STR_BECOME_A_VIP_"+nextVipLevel.ToString());
			m_message.text = GetCyclingTipString(m_currentVIPLevel);

			m_yesButton.gameObject.SetActive(true);
			m_noButton.gameObject.SetActive(true);
			m_okButton.gameObject.SetActive(false);
		}
		else
		{
			// Display thank you

			if(m_currentVIPLevel == CoreValues.Get().VIPBens.Count-1)
			{
				m_title.text = GameText.Get("STR_YOU_ARE_A_VIP_LAST");
			}
			else
			{
				m_title.text = GameText.Get("STR_YOU_ARE_A_VIP_"+m_currentVIPLevel.ToString());
			}			
			m_message.text = GameText.Get("STR_VIP_THANKS");

			m_yesButton.gameObject.SetActive(false);
			m_noButton.gameObject.SetActive(false);
			m_okButton.gameObject.SetActive(true);
		}

		for( int i = 0; i < m_benefitsLists.Length; ++i )
		{
			// The benefit lists are numbered from 1, so the first list shows level 1.
			m_benefitsLists[i].Refresh(i+1);
		}

		m_collected.text = string.Format( GameText.Get("STR_X_COLLECTED"), GameData.GetInstance().GetPlayerData().GetVIPTokens() );

		base.Enter();

		// The tip index is not reset here, so the rotation carries on from its last value between
		// entries.
		m_timer = TipTimer;
	}

	public override void Exit ()
	{
		GameData.GetInstance().GetPlayerData().ClearNewVIP();
		
		base.Exit ();
	}
	
	public void UI_PlayerHitsBackOrOK ()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();

		// The flag is read before going back, while it is still set. Exit clears it later.
		if (player.GetNewVIP() == true)
		{
			DailyRewards.GetInstance().RequestReshowDialogImmediately();
		}

		PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
	}

	public void ShowBenefitDetailsDialog(int benefit)
	{
		UIDialog_VIPBenefit dialog = (UIDialog_VIPBenefit)PTUIDialogManager.GetListedDialog("UIDialog_VIPBenefit");
		dialog.SetUp(benefit);
		PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);
	}

	void Update()
	{
		m_timer -= RealTime.deltaTime;
		if( m_timer <= 0.0f )
		{
			// Adding the period back, rather than assigning it, keeps any overshoot. A frame that
			// ends at -0.2 gives 9.8 seconds until the next change.
			m_timer += TipTimer;

			m_tipIndex += 1;
			if( m_tipIndex > NUMBER_TIPS )
			{
				m_tipIndex = 1;
			}
		}

		if( !m_displayNewVIP && m_currentVIPLevel < CoreValues.Get().VIPBens.Count-1)
		{
			// The tip is rewritten every frame, not only when it changes, so the token count in
			// tip 1 follows the player's current total.
			m_message.text = GetCyclingTipString(m_currentVIPLevel);
		}

	}

	private string GetCyclingTipString(int currentVIPLevel)
	{
		string tipString = string.Empty;

		switch( m_tipIndex )
		{
			case 1:
				int nextVipLevel = currentVIPLevel+1;
				// Tokens still needed for the next level: an UnlockAt of 500 with 320 tokens gives
				// 180. Callers only reach this below the top level, so nextVipLevel is always a
				// valid index.
				int tokensRequired = CoreValues.Get().VIPBens[nextVipLevel].UnlockAt-GameData.GetInstance().GetPlayerData().GetVIPTokens();
				tipString = string.Format( GameText.Get("STR_X_TO_UNLOCK_LOYALTY"), tokensRequired );
				break;
			case 2:
				if( currentVIPLevel == 0 )
				{	
					tipString = GameText.Get("STR_UNLOCK_ANYIAP");
				}
				else 
				{
					tipString = GameText.Get("STR_UNLOCK_SOONER");
				}
				break;
			case 3:
				tipString = GameText.Get("STR_UNLOCK_BENEFITS");
				break;
		}
		return tipString;

	}
}
