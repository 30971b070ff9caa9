using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PTNotifications.
/// Base class for platform specific notification manager.
/// </summary>
public class PTNotifications : MonoBehaviour 
{
	/// <summary>
	/// Holds whatever SetCachedDeviceToken stored last. It stays empty until then, and
	/// GetCurrentDeviceToken returns it unless a platform overrides that method.
	/// </summary>
	protected string m_cachedDeviceToken = string.Empty;
	
	/// <summary>
	/// Snapshot of one CreateNotification call, kept so it can be replayed once registration is
	/// done.
	/// </summary>
	class NotificationStore
	{
		public string m_profileId;
		public string m_androidTitle;
		public string m_win10Profile;
		public string m_bodyText;
		public string m_iosAction;
		public DateTime m_time;
		public Dictionary<string, string> m_info;
		
		public NotificationStore(string profileId, string androidTitle, string bodyText, string iosAction, DateTime fireTime, Dictionary<string, string> infoDict, string win10Profile)
		{
			m_profileId = profileId;
			m_androidTitle = androidTitle;
			m_bodyText = bodyText;
			m_iosAction = iosAction;
			m_time = fireTime;
			m_info = infoDict;
			m_win10Profile = win10Profile;
		}
	}
	
	private Action<string> m_onRemoteRegistrationSucceededCallback = null;
	public Action<string> RemoteRegistrationSucceededCallback
	{
		get { return m_onRemoteRegistrationSucceededCallback; }
		set { m_onRemoteRegistrationSucceededCallback = value; }
	}
	
	private Action<string> m_onRemoteRegistrationFailedCallback = null;
	public Action<string> RemoteRegistrationFailedCallback
	{
		get { return m_onRemoteRegistrationFailedCallback; }
		set { m_onRemoteRegistrationFailedCallback = value; }
	}
	
	/// <summary>
	/// Only one pending alert is kept, so a later CreateNotification made before registration
	/// replaces it.
	/// </summary>
	private NotificationStore m_unsentNotification = null;
	
	protected static PTNotifications s_instance = null;
	
	// Get the current PTNotifications instance	
	public static PTNotifications GetInstance()
	{
		// Creates the instance on first use, so callers need not call Init first.
		if(s_instance == null)
		{
			// We haven't been initialized
			Init();
		}
		
		return s_instance;
	}
	
	// Init functionality
	public static PTNotifications Init()
	{
		if(s_instance == null)
		{
			GameObject go = new GameObject("[PTNotifications]");
			// Keeps the notification object alive across scene loads.
			DontDestroyOnLoad(go);
			go.AddComponent<PTUTNotifications>();
			s_instance = go.GetComponent<PTUTNotifications>();
		}
		
		// This runs on every Init call, even when the instance already exists, so Init_Internal
		// overrides must tolerate being called again.
		s_instance.Init_Internal();
		
		return s_instance;
	}
	
	// Use this to init the callback which
	// will return the registration description
	// after successfully registering for 
	// remote notifications
	public void InitRemoteCallbacks
	(
		Action<string> onRemoteRegistrationSucceededCallback = null, 
		Action<string> onRemoteRegistrationFailedCallback = null
	)
	{
		// Sets the callbacks on the shared instance, whatever object this is called on. Calling
		// with no arguments clears both.
		s_instance.RemoteRegistrationSucceededCallback = onRemoteRegistrationSucceededCallback;
		s_instance.RemoteRegistrationFailedCallback    = onRemoteRegistrationFailedCallback;
	}
	
	protected virtual void Init_Internal()
	{
		
	}
	
	void Update()
	{
		// This runs each frame, but the pending alert is tried only once. It is cleared below
		// whether it was sent or was already past its fire time.
		if (m_unsentNotification != null && IsRegisteredForRemoteNotifications())	// if we have a notification awaiting remote registration 
		{
			// do not process expired notifications
			if (m_unsentNotification.m_time >= DateTime.Now)
			{
				// push the notification
				Debug.Log ("PTNotifications: Creating unsent notification");
				// Registration is done at this point, so the base CreateNotification will not
				// store the alert again.
				s_instance.CreateNotification(
					m_unsentNotification.m_profileId,
					m_unsentNotification.m_androidTitle,
					m_unsentNotification.m_bodyText,
					m_unsentNotification.m_iosAction,
					m_unsentNotification.m_time,
					m_unsentNotification.m_info,
					m_unsentNotification.m_win10Profile);
			}
			m_unsentNotification = null;
		}
		Update_Internal ();
	}

	protected virtual void Update_Internal()
	{
		
	}
	
	public virtual void RegisterForRemoteNotifications(Action succeededToRegister, Action failedToRegister, bool forceRequest = false)
	{
		// Without a platform implementation, registration always reports failure and
		// succeededToRegister is never called.
		if(failedToRegister != null)
		{
			failedToRegister();
		}
	}
	
	public virtual bool IsRegisteredForRemoteNotifications()
	{
		return false;
	}
	
	public virtual bool IsRegisteredForLocalNotifications()
	{
		return false;
	}

	protected virtual void ProcessLocalNotifications()
	{
		
	}

	public virtual void ClearReceivedLocalNotifications()
	{
        // clears any notification that's pending
        m_unsentNotification = null;
	}
	
	// Use this to add a push notification
	public virtual void CreateNotification(
		string profileId, 
		string androidTitle, 
		string bodyText, 
		string iosAction, 
		DateTime fireDate, 
		Dictionary<string, string> infoDict,
		string win10Profile = null)
	{
		// the notification plugin has to be registered before you can start notifying
		if (IsRegisteredForRemoteNotifications() == false)
		{
			// stores the notification to be sent when registration is complete
			m_unsentNotification = new NotificationStore(profileId, androidTitle, bodyText, iosAction, fireDate, infoDict, win10Profile);
		}
	}

	// Use this to remove a push notification
    public virtual void CancelNotification(string strKey = null, string strValue = null)
    {
        // if notification was pending cancel it
        if (m_unsentNotification != null)
        {
            IDictionary unsentDataDictionary = m_unsentNotification.m_info;
            // if message and value exist in pending notification then all good cancel it
            if (unsentDataDictionary != null && strKey != null && unsentDataDictionary.Contains(strKey))
            {
                // With no value given, a matching key alone is enough to drop the pending alert.
                if( strValue == null || ((unsentDataDictionary[strKey]).ToString() == strValue) )
                {
                    m_unsentNotification = null;
                }
            }
        }
    }
	
	// Called when remote registration is 
	// successful
	virtual protected void OnRemoteRegistrationSucceeded(string deviceToken)
	{
		if(m_onRemoteRegistrationSucceededCallback != null)
		{
			m_onRemoteRegistrationSucceededCallback(deviceToken);
		}
	}
	
	// Called when remote registration fails
	virtual protected void OnRemoteRegistrationFailed(string error)
	{
		if(m_onRemoteRegistrationFailedCallback != null)
		{
			m_onRemoteRegistrationFailedCallback(error);
		}
	}

    /// <summary>
    /// Example: bytes {0xAB, 0x0F} become "AB-0F", then "ab0f". A null array gives an empty string.
    /// </summary>
    public string CleanDeviceToken(byte[] deviceToken)
    {
        string strDeviceToken = string.Empty;
        if (deviceToken != null)
        {
            strDeviceToken = BitConverter.ToString(deviceToken);
            strDeviceToken = CleanDeviceToken(strDeviceToken);
        }
        return strDeviceToken;
    }

    public string CleanDeviceToken(string deviceToken)
    {
        string token = string.Empty;
        if (!string.IsNullOrEmpty(deviceToken))
        {
            // Lower-cases the token and strips the dashes. Null or empty input gives an empty
            // string.
            token = deviceToken.ToLower().Replace("-", string.Empty);
        }
        return token;
    }
	
	// To be implmented on each platform
	virtual public string GetDeviceTokenInfo()
	{
		return "NotSupported";
	}

	virtual public string GetCurrentDeviceToken()
	{
		return m_cachedDeviceToken;
	}
	
	// We'll cache the current device token, so that we can
	// still have it when we're offline
	public string GetCachedDeviceToken()
	{
		return m_cachedDeviceToken;
	}
	
	public void SetCachedDeviceToken(string token)
	{
		m_cachedDeviceToken = token;
	}
}
