using System;
using System.Collections.Generic;
using UnityEngine;

using UTNotifications;	// Namespace for all the core plugin features

/// <summary>
/// Notification system and device token creator
/// </summary>
public class PTUTNotifications : PTNotifications
{
    private string m_deviceToken;

	public PTUTNotifications()
	{
	}

	// Sets up notifications 
	protected override void Init_Internal()
	{
		base.Init_Internal();

		Manager.Instance.OnNotificationClicked += OnOpenedFromNotification;
        Manager.Instance.OnSendRegistrationId += OnSentRegistrationId;

		bool bInitSucceeded = UTNotifications.Manager.Instance.Initialize( false, 0, false );

		Manager.Instance.SetNotificationsEnabled(true);
	}

	// Checks for active local notifications every frame
	protected override void Update_Internal()
	{
		base.Update_Internal();

		// Check for local notifications
		ProcessLocalNotifications();
	}

    // Non- push notification overrides:
    // Gets the current device token as a string
    public override string GetCurrentDeviceToken()
    {
        // A live token refreshes the cached copy. Until one arrives, the cached value held by the
        // base is returned.
        if (!string.IsNullOrEmpty(m_deviceToken))
        {
            // If the token is set, then we are connected already and update the cached token.
            m_cachedDeviceToken = m_deviceToken;
        }

        return m_cachedDeviceToken;
    }

    public override void RegisterForRemoteNotifications(Action succeededToRegister, Action failedToRegister, bool forceRequest = false)
    {

    }
    
    // Called by the plugin when a registration id has been sent
    public void OnSentRegistrationId(string provider, string deviceToken)
    {
        // Empty ids are ignored, so the stored token is not cleared.
        if (!string.IsNullOrEmpty( deviceToken ))
        {
            OnRemoteRegistrationSucceeded(deviceToken);
        }
    }


    // Our device has been registered for remote notifications and we have recieved a device token which is used to deliver push messages to our device.
    protected override void OnRemoteRegistrationSucceeded(string deviceToken)
    {
        // Both fields are set before the base call, so token lookups made from there already
        // return the new token.
        m_cachedDeviceToken = m_deviceToken = deviceToken;
        base.OnRemoteRegistrationSucceeded(deviceToken);
    }

    // This is used to get info on the current device token.
    public override string GetDeviceTokenInfo()
    {
        if (!string.IsNullOrEmpty(m_deviceToken))
        {
            return " Live: " + m_deviceToken;
        }
        else if (!string.IsNullOrEmpty(m_cachedDeviceToken))
        {
            return " Cached: "+ m_cachedDeviceToken;
        }

        return "None";
    }

    // Checks whether the current device has been registered for remote notifications
    public override bool IsRegisteredForRemoteNotifications()
    {
        return true;
    }

    public override bool IsRegisteredForLocalNotifications()
    {
        return true;

    }

    // Internal tick to check for active local notifications
    // Calls parent
	protected override void ProcessLocalNotifications()
    {
        base.ProcessLocalNotifications();
    }

    // Empties the storage of received local notifications
    public override void ClearReceivedLocalNotifications()
    {
        base.ClearReceivedLocalNotifications();
    }

    /// <summary>
    /// Schedules through UTNotifications with an int id derived from infoDict. infoDict must be
    /// non-null and hold at least one key; the first key in enumeration order picks the id.
    /// </summary>
    public override void CreateNotification(string profileId, 
		string androidTitle, 
		string bodyText, 
		string iosAction, 
		DateTime fireDate, 
		Dictionary<string, string> infoDict, 
		string win10Profile = null)
    {
		base.CreateNotification(profileId, androidTitle, bodyText, iosAction, fireDate, infoDict, null );

		// UTNotifications uses integers for notification ids.  Get a unique integer id based on the first key in infoDict

		// when dictionary contains "DeliveryID" key, we use the value from it to create a key for GameSpark
		string sParamKeyValue = null;
		string[] keys = new string[ infoDict.Keys.Count ];
		infoDict.Keys.CopyTo( keys, 0 );
		sParamKeyValue = keys[0];
		// With a "DeliveryID" first key and a non-null value, the value is hashed. Otherwise the
		// key name is hashed, so notifications whose first key is the same name, other than
		// DeliveryID, share one id.
		if( sParamKeyValue == "DeliveryID" )
		{
			if ( infoDict[sParamKeyValue] != null )
			{
				sParamKeyValue = infoDict[sParamKeyValue];
			}
		}

		int iParamHashValue = sParamKeyValue.GetHashCode();


		// fireDate is compared with UTC now, so it must be given in UTC. Dates less than about a
		// second ahead are not scheduled. The cast drops the fraction, so 90.7 s becomes 90.
		TimeSpan ts = fireDate - DateTime.UtcNow;

		if ( ts.TotalSeconds > 1.0 )
		{
			int secondsFromNow = (int)ts.TotalSeconds;

			UTNotifications.Manager.Instance.ScheduleNotification( secondsFromNow, androidTitle, bodyText, iParamHashValue, infoDict, profileId, -1);
		}
    }

    // Cancels a specific notification
    public override void CancelNotification(string strKey = null, string strValue = null)
    {
        base.CancelNotification(strKey, strValue);

		// when strKey contains "DeliveryID" key, we use the value from it to create a key for GameSpark
		string sParamKeyValue = strKey;

		// The id must be derived exactly as CreateNotification derives it, or the cancel does not
		// match. Without a key no plugin id can be derived, so only the base cancel runs.
		if( sParamKeyValue == null )
		{
			return;
		}

		if( sParamKeyValue == "DeliveryID" )
		{
			if ( strValue != null )
			{
				sParamKeyValue = strValue;
			}
		}

		int nParamHashValue = sParamKeyValue.GetHashCode();
			
		Manager.Instance.CancelNotification( nParamHashValue );
    }

	// Called when the application is opened from a notification.
    public void OnOpenedFromNotification(ReceivedNotification notification)
    {
		foreach( KeyValuePair<string,string> kvp in notification.userData)
		{
		}

		PTNotificationResponder.GetInstance().OnLocalNotification( notification.userData );
    }
}
