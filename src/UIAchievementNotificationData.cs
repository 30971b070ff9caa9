/// <summary>
/// Queue entry pairing a notification with an achievement; on set-up it casts the notification to
/// UIAchievementNotification and passes it the achievement.
/// </summary>
public class UIAchievementNotificationData : PTUINotificationData
{
	private Achievement m_achievement;

	public UIAchievementNotificationData(PTUINotification notification, Achievement achievement)
		: base(notification)
	{
		m_achievement = achievement;
	}

	public override void SetUpNotification()
	{
		UIAchievementNotification uIAchievementNotification = GetNotification() as UIAchievementNotification;
		uIAchievementNotification.SetUp(m_achievement);
	}
}
