// Plain stand-in for the Google Play Games session: the player is never signed in.
using System;
using UnityEngine;

/// <summary>
/// Google Play Games sign-in, achievements and leaderboards. The device has no Google Play Games
/// session, so the player is never signed in: sign-in attempts fail and nothing is reported.
/// </summary>
public class PTGPGServicesManager
{
	private static PTGPGServicesManager s_instance = null;

	private Action<bool> m_onAuthentication;
	private bool m_isAuthenticated = false;

	public static PTGPGServicesManager GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new PTGPGServicesManager();
		}
		return s_instance;
	}

	/// <summary>
	/// Keeps the sign-in callback and tries a silent sign-in.
	/// </summary>
	public void Initialise(Action<bool> onAuthentication)
	{
		m_onAuthentication = onAuthentication;
		Authenticate(true);
	}

	public bool IsAuthenticated()
	{
		return m_isAuthenticated;
	}

	/// <summary>
	/// No Google Play Games session can be opened, so the attempt fails at once.
	/// </summary>
	public void Authenticate(bool silent)
	{
		m_isAuthenticated = false;
		Debug.Log("PTGPGServicesManager: sign-in unavailable");
		if (m_onAuthentication != null)
		{
			m_onAuthentication(false);
		}
	}

	public void SignOut()
	{
		m_isAuthenticated = false;
	}

	public string GetLocalPlayerName()
	{
		return string.Empty;
	}

	public string GetLocalPlayerID()
	{
		return string.Empty;
	}

	public Texture2D GetLocalPlayerImage()
	{
		return null;
	}

	/// <summary>
	/// A server auth code needs a signed-in player, so the callback always reports failure.
	/// </summary>
	public void RequestServerAuthCode(Action<bool, string> callback)
	{
		callback(false, null);
	}

	public void UnlockAchievement(string achievementID)
	{
		if (m_isAuthenticated)
		{
			Debug.Log("PTGPGServicesManager: unlock " + achievementID);
		}
	}

	public void IncrementAchievement(string achievementID, int increment)
	{
		if (m_isAuthenticated)
		{
			Debug.Log("PTGPGServicesManager: increment " + achievementID + " by " + increment);
		}
	}

	public void SubmitScore(string leaderboardID, long score)
	{
		if (m_isAuthenticated)
		{
			Debug.Log("PTGPGServicesManager: score " + score + " to " + leaderboardID);
		}
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("PTGPGServicesManager: achievements UI");
	}

	public void ShowLeaderboardUI()
	{
		Debug.Log("PTGPGServicesManager: leaderboards UI");
	}
}
