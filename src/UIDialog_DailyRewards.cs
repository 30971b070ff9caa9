using UnityEngine;

/// <summary>
/// The daily reward: today's reward and, for VIPs, today's VIP reward, with the day of the run.
/// Claiming hands over to DailyRewards, which closes the dialog once the claim is answered. Opened
/// from the initial startup it also offers the backend sign-in, for rewards kept on the server.
/// </summary>
public class UIDialog_DailyRewards : PTUIDialogBase
{
	public enum DisplayModes
	{
		NoDeepLinking,
		FromInitialStartup
	}

	/// <summary>
	/// Seconds the claim may wait for its answer before it is given up.
	/// </summary>
	private const float k_claimTimeout = 10.0f;

	[SerializeField]
	private DrateLinMeshPro m_dayText;

	[SerializeField]
	private UIRewardView m_todaysReward;

	[SerializeField]
	private UIRewardView m_todaysVIPReward;

	/// <summary>
	/// Covers the VIP reward while the player is not a VIP.
	/// </summary>
	[SerializeField]
	private GameObject m_vipLocked;

	[SerializeField]
	private PTUIScreenButton m_claimButton;

	[SerializeField]
	private GameObject m_signInPrompt;

	[SerializeField]
	private PTUIDialogDefinition m_claimErrorDialogDef;

	private bool m_isPopulated = false;

	/// <summary>
	/// Set up and waiting to show, or showing.
	/// </summary>
	public bool IsPopulated
	{
		get { return m_isPopulated; }
	}

	public void SetupAndQueueDialog(DisplayModes displayMode, DailyRewardResponse rewardsData, bool isVIP, bool alreadyReceivedReward)
	{
		m_isPopulated = true;

		m_dayText.text = rewardsData.IndexOfCurrentReward.ToString();

		PTDailyRewardsList.DailyRewardInfo todaysReward = rewardsData.GetTodaysReward();
		ShowReward(m_todaysReward, (todaysReward != null) ? todaysReward.RewardID : null);
		ShowReward(m_todaysVIPReward, rewardsData.GetTodaysVIPRewardID());
		m_vipLocked.SetActive(!isVIP);

		bool regularClaimable = rewardsData.RegRewardIsAvailable && !alreadyReceivedReward;
		bool vipClaimable = rewardsData.VIPRewardIsAvailable && isVIP;
		m_claimButton.SetInteractable(regularClaimable || vipClaimable);

		m_signInPrompt.SetActive(displayMode == DisplayModes.FromInitialStartup);

		PTUIDialogManager.QueueDialog(this, PTUIDialogManager.BackgroundMode.Blur);
	}

	/// <summary>
	/// A reward id of no reward set hides its view.
	/// </summary>
	private void ShowReward(UIRewardView view, string rewardID)
	{
		RewardInstance reward = null;
		if (!string.IsNullOrEmpty(rewardID))
		{
			int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
			reward = GameData.GetInstance().GetRewardSystem().CreateRewardInstance(rewardID, string.Empty, playerLevel, true);
		}

		view.gameObject.SetActive(reward != null);
		if (reward != null)
		{
			view.ShowReward(reward);
		}
	}

	public override void Close()
	{
		m_isPopulated = false;
		base.Close();
	}

	/// <summary>
	/// The claim failed on the way to the server: the dialog goes and an error says so.
	/// </summary>
	public void CloseAndShowClaimErroMsg()
	{
		Close();
		PTUIDialogManager.QueueDialog(m_claimErrorDialogDef, PTUIDialogManager.BackgroundMode.Blur);
	}

	public void OnClaimPressed()
	{
		m_claimButton.SetInteractable(false);
		DailyRewards.GetInstance().UserPressed_Claim(k_claimTimeout);
	}

	public void OnSignInPressed()
	{
		DailyRewards.GetInstance().UserPressed_Connect();
		Close();
		UIScreen_SocialLogin.SetDestinationScreen("Home");
		UIActions.GetInstance().GoToScreen("SocialLogin");
	}

	public void OnNotNowPressed()
	{
		DailyRewards.GetInstance().UserPressed_NotNow();
		m_signInPrompt.SetActive(false);
	}

	public void OnNeverPressed()
	{
		DailyRewards.GetInstance().UserPressed_Never();
		m_signInPrompt.SetActive(false);
	}
}
