using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base class for providing analytics functionality.
/// </summary>
public class PTAnalytics {


	/// <summary>
	/// This is protected and nothing in this class assigns it. GetInstance returns null until a
	/// subclass sets it.
	/// </summary>
	protected static PTAnalytics	s_instance;	//global instance.

	protected bool m_isInitialised;

	//INVITE TYPE FOR FRIEND INVITE ATTEMPT INVITES
	public enum EInviteType
	{
		/// <summary>
		/// The values follow declaration order, so Facebook is 0, Group is 1 and Email is 2.
		/// </summary>
		Facebook,		///< Via Facebook feed invite
		Group,			///< Via Facebook group invite
		Email,			///< Via Email Invite
	};

	public PTAnalytics()
	{
	}

	/// <summary>
	/// Initialise this instance.
	/// This will trigger the SDK of any analytics tools to be initialised ready for use.
	/// </summary>
	public virtual void Init()
	{
		// The base Init only sets the flag. An override that skips base.Init leaves IsInitialised
		// false unless it overrides that method too.
		m_isInitialised = true;
	}

	/// <summary>
	/// Determines if this instance is initialised.
	/// </summary>
	/// <returns><c>true</c> if this instance is initialised; otherwise, <c>false</c>.</returns>
	public virtual bool IsInitialised()
	{
		return m_isInitialised;
	}

	/// <summary>
	/// Records an analytical event.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="eventParams">Event parameters.</param>
	public virtual void RecordEvent(string eventName, Dictionary<string, object> eventParams)
	{
		
	}

	/// <summary>
	/// Record an event from the press of a button
	/// </summary>
	/// <param name="buttonID">Button ID.</param>
	public virtual void RecordEvent_ButtonPress(string buttonID)
	{
		
	}

	/// <summary>
	/// Record an Intervention event (built in game). Useful for money/popups/milestones.
	/// </summary>
	/// <param name="interventionID">Intervention ID.</param>
	public virtual void RecordEvent_Intervention(string interventionID)
	{
		
	}

	/// <summary>
	/// Record that an intervention deal has been activated for the user.
	/// </summary>
	/// <param name="dealName">Deal name.</param>
	public virtual void RecordEvent_InterventionDealActivated(string dealName)
	{
		
	}

	/// <summary>
	/// Record that an intervention deal has expired for the user.
	/// </summary>
	/// <param name="dealName">Deal name.</param>
	public virtual void RecordEvent_InterventionDealExpired(string dealName)
	{
		
	}

	/// <summary>
	/// Record an event from the sending of a local notification (human readable name, e.g Inactive-General)
	/// </summary>
	/// <param name="notificationName">Notification name.</param>
	/// <param name="notificationID">Notification ID.</param>
	public virtual void RecordEvent_NotificationSentLocal(string notificationName, string notificationID)
	{
		
	}


	/// <summary>
	/// Record an event from an opened local notification
	/// </summary>
	/// <param name="userInfoDictionary">local notification user info.</param>
	public virtual void RecordEvent_NotificationOpenedLocal(IDictionary<string, string> userInfoDictionary)
	{

	}

	/// <summary>
	/// Adds the analytics to info dictionary. Call this before sending the notification.
	/// </summary>
	/// <param name="userInfoDictionary">User info dictionary.</param>
	/// <param name="notificationName">Notification name.</param>
	public virtual void AddAnalyticsToInfoDict(IDictionary<string, string> userInfoDictionary, string notificationName)
	{
		
	}

	/// <summary>
	/// Record that the player has tried to invite friends to the game
	/// </summary>
	/// <param name="uniqueTrackingID">Unique tracking ID.</param>
	/// <param name="inviteType">Invite type.</param>
	/// <param name="recipientID">Recipient IDs.</param>
	public virtual void RecordEvent_InviteSent(string uniqueTrackingID, EInviteType inviteType, long[] recipientID)
	{

	}

	public virtual void RecordEvent_InviteReceived()
	{

	}

	/// <summary>
	/// On video ad started.
	/// </summary>
	public virtual void OnVideoAdvertStarted()
	{
		// The rewarded-video callbacks call these three hooks on start, end and close. The base
		// versions only log.
		MonoBehaviour.print("PTAnalytics: Event - On Video Adverts Started");
	}

	/// <summary>
	/// On video ad finished.
	/// </summary>
	public virtual void OnVideoAdvertFinished()
	{
		MonoBehaviour.print("PTAnalytics: Event - On Video Adverts Finished");
	}

    /// <summary>
	/// On video ad closed.
	/// </summary>
    public virtual void OnVideoAdvertClosed()
    {
		MonoBehaviour.print("PTAnalytics: Event - On Video Adverts Closed");
    }

	/// <summary>
	/// Call on local notification opened
	/// </summary>
	public virtual void OnLocalNotificationOpened(IDictionary<string,string> userInfoDictionary)
	{
		
	}

	/// <summary>
	/// Gets the global instance of the analytics class.
	/// </summary>
	/// <returns>The instance.</returns>
	public static PTAnalytics GetInstance() 
	{
		// The advertising callbacks call methods on this result directly, without a null check.
		return s_instance;
	}

}
