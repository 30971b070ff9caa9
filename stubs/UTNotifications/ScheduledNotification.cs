// Stand-in for the UTNotifications plug-in: a notification the game scheduled, as the stand-in keeps it.
namespace UTNotifications
{
	public class ScheduledNotification
	{
		public ScheduledNotification(int id, int triggerInSeconds, string title, string text)
		{
			Id = id;
			TriggerInSeconds = triggerInSeconds;
			Title = title;
			Text = text;
		}

		public int Id { get; private set; }

		/// <summary>Seconds from when it was scheduled to when it shows.</summary>
		public int TriggerInSeconds { get; private set; }

		public string Title { get; private set; }

		public string Text { get; private set; }
	}
}
