// Plain stand-in for the Facebook session: the player is never logged in.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Facebook session. The device has no Facebook session to open, so the player is never
/// logged in: log-ins and permission requests fail and no data comes back. Whether the player has
/// ever logged in is kept in the save game.
/// </summary>
public class PTFacebookInterface
{
	public delegate void RequestAchievementsDelegate(bool success, List<Dictionary<string, object>> result);

	private static PTFacebookInterface s_instance = null;

	/// <summary>
	/// Called with (success, isFirstLogin) when a log-in attempt ends.
	/// </summary>
	public Action<bool, bool> LoginCallback;

	private bool m_loggedIn = false;
	private bool m_hasLoggedInBefore = false;

	public static PTFacebookInterface GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new PTFacebookInterface();
		}
		return s_instance;
	}

	public bool LoggingInNow
	{
		get { return false; }
	}

	public bool IsLoggedIn()
	{
		return m_loggedIn;
	}

	/// <summary>
	/// The attempt fails at once: no session can be opened.
	/// </summary>
	public void Login()
	{
		m_loggedIn = false;
		Debug.Log("PTFacebookInterface: log-in unavailable");
		if (LoginCallback != null)
		{
			LoginCallback(false, !m_hasLoggedInBefore);
		}
	}

	public void Logout()
	{
		m_loggedIn = false;
	}

	public void RequestPublishPermissions(Action<bool> callback)
	{
		callback(m_loggedIn);
	}

	public void GetAchievements(RequestAchievementsDelegate callback)
	{
		callback(false, new List<Dictionary<string, object>>());
	}

	public void Load(RenleRen kvs)
	{
		m_hasLoggedInBefore = kvs.GetBool("Facebook.HasLoggedIn", false);
	}

	public void Save(RenleRen kvs)
	{
		kvs.SetBool("Facebook.HasLoggedIn", m_hasLoggedInBefore);
	}
}
