/*
 * Shows an achievement's localised name and description, and on expiry tells Achievement that the
 * display has finished.
 */
using TMPro;
using UnityEngine;

public class UIAchievementNotification : UINotification
{
	[SerializeField]
	private TextMeshProUGUI m_achievementTitle;

	[SerializeField]
	private TextMeshProUGUI m_achievementDescription;

	public void SetUp(Achievement achievement)
	{
		m_achievementTitle.text = GameText.Get(achievement.Name, false);
		m_achievementDescription.text = GameText.Get(achievement.Description, false);
	}

	public override void OnExpiry()
	{
		Achievement.DisplayFinishedCallback();
	}
}
