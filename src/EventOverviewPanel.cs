using UnityEngine;

/// <summary>
/// One time-limited event on the events overview: its name, description and time left, and a
/// look for its state. Pressing an open event shows its details.
/// </summary>
public class EventOverviewPanel : MonoBehaviour
{
	public enum State
	{
		Active,
		Active_PreviouslyComplete,
		Locked,
		Locked_PreviouslyComplete,
		Inactive,
		ProcessingRewards
	}

	[SerializeField]
	private DrateLinMeshPro m_title;

	[SerializeField]
	private DrateLinMeshPro m_description;

	[SerializeField]
	private DrateLinMeshPro m_timeRemaining;

	[SerializeField]
	private GameObject m_activeRoot;

	[SerializeField]
	private GameObject m_lockedRoot;

	[SerializeField]
	private GameObject m_inactiveRoot;

	[SerializeField]
	private GameObject m_processingRewardsRoot;

	[SerializeField]
	private GameObject m_previouslyCompleteMark;

	[SerializeField]
	private PTUIScreenButton m_button;

	private GameDataPeriodicChallengeBase m_challenge;

	public void Setup(GameDataPeriodicChallengeBase challenge, State state)
	{
		m_challenge = challenge;

		m_title.text = challenge.GetFormattedEventName();
		m_description.text = challenge.GetFormattedEventInfo();
		m_timeRemaining.text = challenge.GetFormattedTimeRemaining();

		bool active = (state == State.Active || state == State.Active_PreviouslyComplete);
		bool locked = (state == State.Locked || state == State.Locked_PreviouslyComplete);
		m_activeRoot.SetActive(active);
		m_lockedRoot.SetActive(locked);
		m_inactiveRoot.SetActive(state == State.Inactive);
		m_processingRewardsRoot.SetActive(state == State.ProcessingRewards);
		m_previouslyCompleteMark.SetActive(state == State.Active_PreviouslyComplete || state == State.Locked_PreviouslyComplete);

		// A locked event still opens, so that its details can show what it asks for.
		m_button.SetInteractable(active || locked);
	}

	public void OnPressed()
	{
		GameData.GetInstance().SetActivePeriodicChallenge(m_challenge);
		UIActions.GetInstance().GoToScreenWithInventoryLimitCheck("EventDetails");
	}
}
