/// <summary>
/// One queued notification: the listed notice to show and what to fill it with when it shows.
/// </summary>
public class PTUINotificationData
{
	private PTUINotification m_notification;

	public PTUINotificationData(PTUINotification notification)
	{
		m_notification = notification;
	}

	public PTUINotification GetNotification()
	{
		return m_notification;
	}

	/// <summary>
	/// Fills the notice just before it shows; the base leaves it as it is.
	/// </summary>
	public virtual void SetUpNotification()
	{
	}
}
