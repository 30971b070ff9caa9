/// <summary>
/// A queued simple notice (UINotificationSimple) with its title and message.
/// </summary>
public class UISimpleNotificationData : PTUINotificationData
{
	private string m_title;
	private string m_message;

	public UISimpleNotificationData(UINotificationSimple notification, string title, string message)
		: base(notification)
	{
		m_title = title;
		m_message = message;
	}

	public override void SetUpNotification()
	{
		UINotificationSimple notification = GetNotification() as UINotificationSimple;
		notification.SetUp(m_title, m_message);
	}
}
