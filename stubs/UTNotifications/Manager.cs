// Stand-in for the UTNotifications plug-in: what the game schedules is kept in memory (not shown: the device shows no notifications); no push registration is sent and no callback is ever raised.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class Manager
	{
		private static Manager s_instance = new Manager();

		private List<ScheduledNotification> m_scheduled = new List<ScheduledNotification>();

#pragma warning disable 0067
		public event Action<ReceivedNotification> OnNotificationClicked;
		public event Action<string, string> OnSendRegistrationId;
#pragma warning restore 0067

		public static Manager Instance
		{
			get { return s_instance; }
		}

		/// <summary>
		/// The notifications scheduled and not cancelled, oldest first; scheduling an id again replaces the earlier one.
		/// </summary>
		public IReadOnlyList<ScheduledNotification> Scheduled
		{
			get { return m_scheduled; }
		}

		public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
		{
			return true;
		}

		public void SetNotificationsEnabled(bool enabled)
		{
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile, int badgeNumber)
		{
			CancelNotification(id);
			m_scheduled.Add(new ScheduledNotification(id, triggerInSeconds, title, text));
		}

		public void CancelNotification(int id)
		{
			m_scheduled.RemoveAll(notification => notification.Id == id);
		}
	}
}
