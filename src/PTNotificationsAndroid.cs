/*
 * Schedules and cancels Android local notifications through EtceteraAndroid, on top of the
 * PTNotifications base class. CreateNotification turns the info dictionary into an integer request
 * code by hashing a string, then schedules the notification as a delay in seconds from now.
 * CancelNotification rebuilds that code from a key and value, so both methods must derive it the
 * same way.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// PTNotificationsAndroid.
/// Android implementation of notifications.
/// </summary>
public class PTNotificationsAndroid : PTNotifications 
{
	protected override void Init_Internal ()
	{
		base.Init_Internal ();
    }

	protected override void Update_Internal()
	{
		base.Update_Internal ();
		ProcessLocalNotifications ();
	}
	
	/*================================ Device Token  ================================*/
	
	override public string GetCurrentDeviceToken()
	{
		return "Android device token not supported yet";
	}
	
	/*================================ Actions  ================================*/
	
	public override void RegisterForRemoteNotifications(Action succeededToRegister, Action failedToRegister, bool forceRequest = false)
	{		
	}
	
	protected override void OnRemoteRegistrationSucceeded(string deviceToken)
	{
		base.OnRemoteRegistrationSucceeded(deviceToken);
	}
	
	protected override void OnRemoteRegistrationFailed(string error)
	{
		base.OnRemoteRegistrationFailed (error);
	}

	public override string GetDeviceTokenInfo()
	{
		return "None :( commented out on android";
	}
	
	/// <summary>
	/// Always true, so base CreateNotification never stores a pending notification and base Update
	/// never replays one on Android.
	/// </summary>
	public override bool IsRegisteredForRemoteNotifications()
	{
		return true;
	}
		
	protected override void ProcessLocalNotifications()
	{
		base.ProcessLocalNotifications ();
	}

	public override void ClearReceivedLocalNotifications ()
	{
		// Base
		base.ClearReceivedLocalNotifications();
	}
	
	public override void CreateNotification(
		string profileId, 
		string androidTitle, 
		string bodyText, 
		string iosAction, 
		DateTime fireDate, 
		Dictionary<string, string> infoDict, 
		string win10Profile = null)
	{
		base.CreateNotification(profileId, androidTitle, bodyText, iosAction, fireDate, infoDict, null);

		// Only the first key the enumerator yields feeds the id; an empty dictionary leaves
		// firstKey null, which then hashes as an empty string.
		IEnumerator<string> it = infoDict.Keys.GetEnumerator();
		it.MoveNext();
		string firstKey = it.Current;
		
		// Make a unique id for our notification
		string dataString = firstKey;
		// With key DeliveryID the id comes from its value, so separate deliveries get separate
		// ids; any other first key hashes the key name itself.
		if(dataString == "DeliveryID" && infoDict[firstKey] != null)
		{
			// Use the delivery id
			dataString = infoDict[firstKey];
		}

		int notificationId = (dataString ?? string.Empty).GetHashCode();
		
		// Check if the time has passed
		TimeSpan timeDiff = fireDate - DateTime.Now;
		// Notifications due within one second, or already past, are not scheduled; a fireDate 90.4
		// seconds ahead gives 90 after Convert.ToInt32.
		if(timeDiff.TotalSeconds > 1.0f)
		{
			// Set the notification
			int timeInSeconds = Convert.ToInt32(timeDiff.TotalSeconds);
			AndroidNotificationConfiguration notification = new AndroidNotificationConfiguration(
				timeInSeconds,
				androidTitle,
				bodyText,
				bodyText);

            notification.requestCode = notificationId;
            EtceteraAndroid.scheduleNotification(notification);
        }
	}
	
	public override void CancelNotification(string strKey = null, string strValue = null)
	{
        // Default call to cancel if it's still unpushed
        base.CancelNotification(strKey, strValue);

        // Make a unique id for our notification
        string dataString = strKey;
        // Mirrors the id derivation in CreateNotification, so a cancel with the same key, and for
        // DeliveryID the same value, hits the same requestCode.
        if (dataString == "DeliveryID" && strValue != null)
        {
            // Use the delivery id
            dataString = strValue;
        }
        // Get notification id to cancel
        int notificationId = (dataString ?? string.Empty).GetHashCode();

        EtceteraAndroid.cancelNotification(notificationId);
    }
}
