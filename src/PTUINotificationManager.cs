using System.Collections.Generic;

/// <summary>
/// Shows queued notifications one at a time, in order. The notices are the PTUINotification
/// objects under the loaded screen groups, found by name.
/// </summary>
public static class PTUINotificationManager
{
	private static Queue<PTUINotificationData> s_queue = new Queue<PTUINotificationData>();
	private static PTUINotification s_active = null;

	public static PTUINotification GetListedNotification(string strName)
	{
		return PTUIScreenGroup.FindListed<PTUINotification>(strName);
	}

	/// <summary>
	/// True once a group holding notifications has loaded.
	/// </summary>
	public static bool IsInitialised()
	{
		return PTUIScreenGroup.FindAllListed<PTUINotification>().Count > 0;
	}

	public static void QueueEntry(PTUINotificationData data)
	{
		s_queue.Enqueue(data);
		if (!IsNotificationActive())
		{
			ShowNext();
		}
	}

	public static int GetQueuedNotificationCount()
	{
		return s_queue.Count;
	}

	public static bool IsNotificationActive()
	{
		return s_active != null;
	}

	/// <summary>
	/// Called by a notice when its time is up.
	/// </summary>
	public static void OnNotificationExpired(PTUINotification notification)
	{
		if (notification == s_active)
		{
			s_active = null;
			ShowNext();
		}
	}

	private static void ShowNext()
	{
		s_active = null;
		while (s_queue.Count > 0 && s_active == null)
		{
			PTUINotificationData data = s_queue.Dequeue();
			// A notice whose group has been unloaded since it was queued is skipped.
			if (data.GetNotification() != null)
			{
				data.SetUpNotification();
				s_active = data.GetNotification();
				s_active.Show();
			}
		}
	}
}
