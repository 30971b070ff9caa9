// Stand-in for the UTNotifications plug-in: the device shows no notifications and sends no push registration, so no callback is ever raised.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class Manager
	{
		private static Manager s_instance = new Manager();

#pragma warning disable 0067
		public event Action<ReceivedNotification> OnNotificationClicked;
		public event Action<string, string> OnSendRegistrationId;
#pragma warning restore 0067

		public static Manager Instance
		{
			get { return s_instance; }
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
		}

		public void CancelNotification(int id)
		{
		}
	}
}
