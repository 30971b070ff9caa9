using UnityEngine;

/// <summary>
/// The testers' daily rewards panel, shown and hidden from the developer menu; it shows the hours
/// the daily rewards clock is moved on by.
/// </summary>
public class PTDailyRewardsDebugUI : MonoBehaviour
{
	[SerializeField]
	private GameObject m_panel;

	[SerializeField]
	private DrateLinMeshPro m_timeshiftText;

	public void ToggleVisible()
	{
		m_panel.SetActive(!m_panel.activeSelf);
		if (m_panel.activeSelf && DailyRewards.GetInstance() != null)
		{
			m_timeshiftText.text = DailyRewards.GetInstance().DEV_AdditionalHours.ToString();
		}
	}
}
