// Stand-in for the UTNotifications plug-in's notification the player opened the game from; none arrives here.
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification
	{
		public Dictionary<string, string> userData { get; private set; }
	}
}
