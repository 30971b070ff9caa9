using System;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Controls the dialog that is shown when the player is introduced to the collectables minigame
/// and when they complete it.
/// </summary>
public class UIDialog_CollectionCampaign : PTUIDialogBase
{
	#region Inspector variables
	[SerializeField] private GameObject m_backButtonInfoPanel = null;
	[SerializeField] private GameObject m_supplyDropButton = null;
	
	[SerializeField] private GameObject m_backButtonRewardPanel = null;
	[SerializeField] private GameObject m_equipNowButton = null;

	[SerializeField] private PTCollectableCounter m_counter = null;
	[SerializeField] private GameObject m_instructionsRoot = null;
	[SerializeField] private GameObject m_congratsRoot = null;

	[SerializeField] private string m_congratsSound = null;

	[SerializeField] private DrateLinMeshPro m_instructionsText = null;
	[SerializeField] private string m_instructionsStringID = null;

	[SerializeField] private Slider m_progressBar = null;
	#endregion

	/// <summary>
	/// Controls the scene in which the dialog is being setup (Home, Shop, etc)
	/// This allows us to display a different dialog and allow/dis-allow
	/// the 'go to customisation screen' logic.
	/// </summary>
	private enum DisplayModes
	{
		Introduction,
		Ongoing,
		ReadyToClaim_AllowGotoCustomisationScreen,
		ReadyToClaim_BlockGotoCustomisationScreen
	}

	private DisplayModes m_currentDisplayMode = DisplayModes.Introduction;

	private string m_campaignReference = string.Empty;
	private string m_rewardItemName = string.Empty;

	/// <summary>
	/// The display mode is chosen in SetupAndQueueDialog, so that must run before the dialog opens.
	/// </summary>
	public override void Open()
	{
		// The congrats sound plays only in the two ready-to-claim modes, and only when a sound
		// name is set.
		if (m_currentDisplayMode == DisplayModes.ReadyToClaim_AllowGotoCustomisationScreen || 
			m_currentDisplayMode == DisplayModes.ReadyToClaim_BlockGotoCustomisationScreen)
		{
			if (!string.IsNullOrEmpty(m_congratsSound))
			{
				PTAudio.GetInstance().Play2D(m_congratsSound, 1.0f);
			}
		}

		base.Open();
	}

	public override void Close()
	{
		// Both reward fields are cleared only after the base close runs; SetupAndQueueDialog must
		// set them again before the dialog is reused.
		base.Close();

		m_campaignReference = string.Empty;
		m_rewardItemName = string.Empty;
	}

	/// <summary>
	/// Configures the UI based on the current state of the campaign.
	/// Once configured it queues the dialog to be shown next
	/// in the current screen.
	/// </summary>
	/// <param name="campaignReference">Campaign reference.</param>
	public void SetupAndQueueDialog(string campaignReference, string rewardItemName)
	{
		PTCollectableCampaign campaign = PTCollectablesManager.Instance.GetCollectionCampaign(campaignReference);
		if (campaign == null)
		{
			return;
		}

		m_campaignReference = campaignReference;
		m_rewardItemName = rewardItemName;

		if (campaign.Rewarded == true)
		{
			//If the player has already collected the reward for the campaign
			//we don't want to show it again. 
			CompleteCampaignAndAwardItems();
            // Clearing both fields straight after awarding means nothing is left for a later Close
            // or RefreshUI to act on, because this path neither refreshes nor queues the dialog.
            m_campaignReference = string.Empty 
            ;
			m_rewardItemName = string.Empty;
			return;
		}

		// Zero collected shows the introduction; the complete check is made only after at least
		// one item is collected.
		if (campaign.CurrentCollected == 0)
		{
			m_currentDisplayMode = DisplayModes.Introduction;
		}
		else
		{
			// The reward is granted and saved here, before the dialog is shown, so closing the
			// dialog without pressing collect still keeps the item.
			if (campaign.IsComplete)
			{
				CompleteCampaignAndAwardItems();

				string currentScreenName = PTUIScreenManager.GetInstance().GetCurrentScreen().GetName();
				//If this dialog has been triggered from the Home screen, we can control it's display
				//mode. 
				bool isHomeScreen = currentScreenName == "Home";
				if (isHomeScreen)
				{
					//Block the player moving away from the home screen straight away
					//so that the segue is less jarring - also pushes player towards driver customisation aspect of the game. 
					m_currentDisplayMode = DisplayModes.ReadyToClaim_BlockGotoCustomisationScreen;
				}
				else
				{
					m_currentDisplayMode = DisplayModes.ReadyToClaim_AllowGotoCustomisationScreen;
				}
			}
			else
			{
				m_currentDisplayMode = DisplayModes.Ongoing;
			}
		}

		RefreshUI();

		// Shown later by the dialog manager with a blurred background; RefreshUI has already set
		// every panel for the chosen mode.
		PTUIDialogManager.QueueDialog(this, PTUIDialogManager.BackgroundMode.Blur);
	}

	protected override void Update()
	{
		base.Update();
	}

	private void CompleteCampaignAndAwardItems()
	{
		// Looks the campaign up again by reference, so m_campaignReference must already be set by
		// SetupAndQueueDialog; Close clears it.
		PTCollectableCampaign campaign = PTCollectablesManager.Instance.GetCollectionCampaign(m_campaignReference);;
		campaign.Rewarded = true;
		//Unlock the item for the player
		UnlockDef def = GameData.GetInstance().GetUnlockDefs().GetUnlockDef(m_rewardItemName);
		def.MarkAsUnlocked();

		//If a liver has been given, then we want to automatically equip it!
		if (m_rewardItemName.Contains("premiumlivery"))
		{
			// Equipping happens elsewhere: this flag and name are left on FrontEnd for the
			// customisation flow to pick up.
			FrontEnd.GetInstance().LiveryUnlockedFlow = true;
			FrontEnd.GetInstance().LiveryUnlockedName = m_rewardItemName;
		}

		//Save the game to make sure this reward is applied
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Called when player has successfully completed cmapaign and is now
	/// able to collect their reward.
	/// </summary>
	private void CollectReward(bool gotoCustomisationScreen)
	{
		CompleteCampaignAndAwardItems();
		// The customisation screen opens only for a premium livery, when the equip button was
		// used, and when the dialog was not opened from Home.
		if (m_rewardItemName.Contains("premiumlivery")
			&& gotoCustomisationScreen
			&& m_currentDisplayMode == DisplayModes.ReadyToClaim_AllowGotoCustomisationScreen)
		{
			UIActions.GetInstance().GoToScreen("Customise");
		}
	}

	#region UI callbacks

	public void UI_OKPressed()
	{
		Close();
	}

	public void UI_GoToScreen(string screenID)
	{
		UIActions.GetInstance().GoToScreen(screenID);
		Close();
	}

	public void UI_CollectRewardPressed()
	{
		// CollectReward awards the item again; the dialog is closed only afterwards, because Close
		// clears the reward name that CollectReward reads.
		CollectReward(true);
		Close();
	}

	public void UI_CollectRewardPressed_NoCustomiseScreen()
	{
		CollectReward(false);
		Close();
	}
	#endregion

	/// <summary>
	/// Refreshes the UI to match the current campaign state.
	/// </summary>
	private void RefreshUI()
	{
		switch (m_currentDisplayMode)
		{
			case DisplayModes.Introduction:
			case DisplayModes.Ongoing:
			{
				PTCollectableCampaign campaign = PTCollectablesManager.Instance.GetCollectionCampaign(m_campaignReference);
				
				m_instructionsRoot.SetActive(true);
				// The instructions string is a format string; its {0} receives the campaign's
				// total number of collectables.
				m_instructionsText.text = string.Format(GameText.Get(m_instructionsStringID), campaign.TotalCollectables);

				m_congratsRoot.SetActive(false);

				m_backButtonInfoPanel.SetActive(true);

				if (m_supplyDropButton != null)
				{
					m_supplyDropButton.SetActive(true);
				}

				if (m_backButtonRewardPanel != null)
				{
					m_backButtonRewardPanel.SetActive(false);
				}

				m_equipNowButton.SetActive(false);

				m_counter.Setup(m_campaignReference);

				if (m_progressBar != null)
				{
					// Cast to float so the division isn't integer division: 3 of 10 collected
					// gives 0.3 rather than 0.
					m_progressBar.value = (float)campaign.CurrentCollected / campaign.TotalCollectables;
				}
			}
			break;

			case DisplayModes.ReadyToClaim_AllowGotoCustomisationScreen:
			case DisplayModes.ReadyToClaim_BlockGotoCustomisationScreen:
			{
				m_instructionsRoot.SetActive(false);
				m_congratsRoot.SetActive(true);

				m_backButtonInfoPanel.SetActive(false);

				if (m_supplyDropButton != null)
				{
					m_supplyDropButton.SetActive(false);
				}

				// Both ready modes show the reward back button; only the allow mode also shows the
				// equip-now button.
				if (m_currentDisplayMode == DisplayModes.ReadyToClaim_AllowGotoCustomisationScreen)
				{
					if (m_backButtonRewardPanel != null)
					{
						m_backButtonRewardPanel.SetActive(true);
					}

					m_equipNowButton.SetActive(true);
				}
				else
				{
					if (m_backButtonRewardPanel != null)
					{
						m_backButtonRewardPanel.SetActive(true);
					}

					m_equipNowButton.SetActive(false);
				}

				m_counter.Setup(m_campaignReference);

				if (m_progressBar != null)
				{
					// A ready-to-claim campaign is complete, so the bar is filled fully without
					// dividing.
					m_progressBar.value = 1.0f;
				}
			}
			break;
		}
	}
}
