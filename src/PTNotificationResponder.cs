/*
 * Receives local notification payloads and passes them to analytics. The responder is a singleton
 * that persists across scenes and is set in Awake. It accepts either a raw user-info string, which
 * it parses into key/value pairs, or a ready dictionary. PTAnalytics first adds its fields using
 * the AnalyticsName entry. A coroutine then waits until a PTAnalytics instance exists and reports
 * the opened notification.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
//-----------------------------------------------
public class PTNotificationResponder : MonoBehaviour
{
	private static PTNotificationResponder s_instance = null;
	
	//-----------------------------------------------
	public static PTNotificationResponder GetInstance() { return s_instance; }
	//-----------------------------------------------
	private void Awake()
	{				
		DontDestroyOnLoad(gameObject);
		
		gameObject.name = "PTNotificationResponder";
		// Each Awake overwrites the static instance, so GetInstance returns the most recently
		// woken responder.
		s_instance = this;
	}
	//-----------------------------------------------
	public void OnLocalNotification(string userInfoString)
	{		
		Dictionary<string, string> userInfoDictionary = ParseUserInfoString(userInfoString);
		
		OnLocalNotification(userInfoDictionary);
	}
	
	//-----------------------------------------------
	public void OnLocalNotification(IDictionary<string, string> userInfoDictionary)
	{	
		string analyticsName = string.Empty;
		// A missing or null AnalyticsName leaves the name empty rather than skipping analytics.
		if (userInfoDictionary != null && userInfoDictionary.ContainsKey("AnalyticsName"))
		{
			string name = userInfoDictionary["AnalyticsName"];
			if (name != null)
			{
				analyticsName = name;
			}
		}
		PTAnalytics currentAnalytics = PTAnalytics.GetInstance();
		if (currentAnalytics != null)
		{
			currentAnalytics.AddAnalyticsToInfoDict(userInfoDictionary, analyticsName);
		}
		
		if( userInfoDictionary != null )
		{
			StartCoroutine(SendAnalyticsCoroutine(userInfoDictionary));
		}
	}
	
	//-----------------------------------------------
	public static void OnDisplayDebugMessage(string message)
	{
		m_logs.Enqueue(message);
	}
	
	//-----------------------------------------------
	private System.Collections.IEnumerator SendAnalyticsCoroutine(IDictionary<string, string> userInfoDictionary)
	{
		PTAnalytics analytics = PTAnalytics.GetInstance();
		// Polls every 0.1 seconds, so the report is held until PTAnalytics has been created.
		while(analytics == null)
		{
			analytics = PTAnalytics.GetInstance();
			yield return new WaitForSeconds(0.1f);
		}
		
		if(analytics != null)
		{
			analytics.OnLocalNotificationOpened(userInfoDictionary);
		}
	}
	
	//-----------------------------------------------
	private Dictionary<string, string> ParseUserInfoString(string userInfoString)
	{
		if(string.IsNullOrEmpty(userInfoString) == false)
		{
			string[] strings = userInfoString.Split('&');
			
			Dictionary<string, string> dict = new Dictionary<string, string>();
			
			foreach(string curString in strings)
			{
				// "a=1&b=2" gives a=1 and b=2. Parts with no '=' or with more than one, such as
				// "c" or "d=1=2", are skipped. A repeated key makes Add throw.
				string[] parsedEntry = curString.Split('=');
				
				if(parsedEntry.Length == 2)
				{
					print(string.Format("PTNotificationResponder: ParseUserInfoString: {0} = {1}", parsedEntry[0], parsedEntry[1]));
					dict.Add(parsedEntry[0], parsedEntry[1]);
				}
			}
			
			return dict;
		}		
		
		return null;
	}
	
	//-----------------------------------------------
	private static Queue<string> m_logs = new Queue<string>();
}
