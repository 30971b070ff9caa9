using System;
using System.Collections.Generic;
using UnityEngine;


public class NotificationsManager : MonoBehaviour 
{	
	/// <summary>
	/// Runs both when the app goes to the background and when it returns, so the reminders are
	/// rebuilt on each switch.
	/// </summary>
	void OnApplicationPause(bool bPaused)
	{
		// Without the notifications singleton there is nothing to schedule or clear, so skip.
		if(PTNotifications.GetInstance() == null)
		{
			return;
		}
		
		UpdateTimedNotifications();
		
		// clear received notifications after updating notifications as there is no need to have delivered notifications...?		
		PTNotifications.GetInstance().ClearReceivedLocalNotifications();
	}
	
	void UpdateTimedNotifications()
	{		
		// always cancel the callback notifications, why....?
		PTNotifications.GetInstance().CancelNotification("48HR_Callback");
		PTNotifications.GetInstance().CancelNotification("1Week_Callback");
		
		// call updates notifications in here....
		if(OpenAppStoreLinkBindings.IsRegisteredForLocalNotifications())
		{
			// New reminders are only created when the device allows local notifications. The
			// cancels above still run either way.
			Create48hNotification();
			Create1WeekNotification();
		}
	}
	
	void Create48hNotification()
	{
		DateTime dateTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
		
		// add 48 hours
		dateTime = dateTime.AddDays(2);
		
		// generate id
		string strAnalyticsID = Analytics.GenerateID();
		
		// generate analytics id
		string analyticsID = "48H Callback";
		
		// create data dictionary		
		Dictionary<string,string> data = new Dictionary<string, string>();
		// Stores the local fire time as text under the same key used as the notification tag, for
		// example the current time plus 2 days.
		data.Add("48HR_Callback", dateTime.ToString());
		data.Add("AnalyticsID", "GameOpenedWith_48HRNotif");
		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(data, analyticsID);
		
		// compat version
		// returns from 1-3
		int iTextBodyIndex = UnityEngine.Random.Range(1, 4);
		// Random.Range with ints excludes the upper bound, so (1, 4) picks a body text suffix of
		// 1, 2 or 3.
		string iTextBodyID = string.Format("STR_NOTIFICATION_48HRS_{0}", iTextBodyIndex);
		
		// create notification
		PTNotifications.GetInstance().CreateNotification(
			"hour48",
			DrateLin.Get("TextBlock_Main", "STR_NOTIF_TITLE_48HRS"),
			DrateLin.Get("TextBlock_Main", iTextBodyID),
			DrateLin.Get("TextBlock_Main", "STR_NOTIFICATION_SLIDETO"),
			dateTime,
			data,
			"48HR_Callback");
		
		// record 48 hour notification analytics event
		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(analyticsID, strAnalyticsID);
	}
	
	void Create1WeekNotification()
	{
		DateTime dateTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
		
		// add 1 week
		dateTime = dateTime.AddDays(7);
		
		// generate id
		string strAnalyticsID = Analytics.GenerateID();
		
		// generate analytics id
		string analyticsID = "1 Week Callback";
		
		// create data dictionary		
		Dictionary<string,string> data = new Dictionary<string, string>();
		data.Add("1Week_Callback", dateTime.ToString());
		data.Add("AnalyticsID", "GameOpenedWith_1WeekNotif");
		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(data, analyticsID);
		
		// compat version
		// returns from 1-2
		int iTextBodyIndex = UnityEngine.Random.Range(1, 3);
		// (1, 3) excludes 3, so the suffix is 1 or 2.
		string iTextBodyID = string.Format("STR_NOTIFICATION_1WEEK_{0}", iTextBodyIndex);
				
		// create notification
		PTNotifications.GetInstance().CreateNotification(
			"oneweek",
			DrateLin.Get("TextBlock_Main", "STR_NOTIF_TITLE_ONEWEEK"),
			DrateLin.Get("TextBlock_Main", iTextBodyID),
			DrateLin.Get("TextBlock_Main", "STR_NOTIFICATION_SLIDETO"),
			dateTime,
			data,
			"1Week_Callback");
		
		// record 1 week notification analytics event
		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(analyticsID, strAnalyticsID);
	}
}
