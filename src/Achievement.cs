/*
 * Holds one achievement: its display text, a point value that sets a bronze, silver or gold rank,
 * and run-time flags for unlocked and unlock-displayed. Save and Load store those two flags as one
 * integer in the RenleRen store under "Achievement." plus the game ID. Online reporting looks up
 * the game ID in the shared static AchievementMapping to get the service ID, and when the device
 * is offline it sets the AchievementManager's PendingOnlineNotifications flag instead. Subclasses
 * can override IsIncremental, PercentComplete, Reset, Save and Load.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement
{
	/// <summary>
	/// Shared by every Achievement and keyed by game ID. An achievement with no entry here is never
	/// sent online: the unlock path skips it silently, and the incremental path logs an error.
	/// </summary>
	private static Dictionary<string, string> s_AchievementMapping = new Dictionary<string, string>();
	public static Dictionary<string, string> AchievementMapping { get { return s_AchievementMapping; } }

	// Display Data
	protected int m_value;
	protected string m_strGameID = string.Empty;
	protected string m_strName = string.Empty;
	protected string m_strDescription = string.Empty;
	protected string m_strUnlockText = string.Empty;
	protected float m_secondsActive = 3.0f;
	protected bool m_isHidden = false;
	protected Texture2D m_texAvatar = null;

	// Run-Time Data
	protected bool m_isUnlocked = false;
	public bool IsUnlocked { get { return m_isUnlocked; } }

	public virtual bool IsIncremental { get { return false; } } // Base is singluar, inherited classes can chose to be incremental or not

	public string UnlockText { get { return m_strUnlockText; } }
	public int Value { get { return m_value; } }
	
	public Texture2D AvatarTexture { get { return m_texAvatar; } }
	public string GameID { get { return m_strGameID; } }
	public string Name { get { return m_strName; } }

	protected bool m_hasUnlockDisplayed = false;
	public bool HasUnlockBeenDisplayed { get { return m_hasUnlockDisplayed; } }
	/// <summary>
	/// Unless reportAll is passed, ReportUnlockedAchievementOnline does nothing while this is
	/// false. It is cleared once a mapped ID is found while connected.
	/// </summary>
	protected bool m_needsToSync = false;

	/// <summary>
	/// A hidden achievement returns a localisation key in place of its real description.
	/// </summary>
	public string Description { get { return m_isHidden ? "STR_ACHI_HIDDEN_DESCRIPTION" : m_strDescription; } }
	/// <summary>
	/// The base class is all or nothing: 100 when unlocked, otherwise 0. The online unlock needs at
	/// least 100.
	/// </summary>
	public virtual float PercentComplete { get { return (m_isUnlocked ? 100.0f : 0.0f); } }
		
	/// <summary>
	/// isVisible is stored inverted as m_isHidden. The default val of 1 gives a Bronze rank.
	/// </summary>
	public Achievement(string strGameID, string strName, string strDescription, string strUnlockText, int val = 1, bool isVisible = true, float secondsActive = 3.0f, Texture2D texAvatar = null)
	{
		this.m_strGameID = strGameID;
		this.m_strName = strName;
		this.m_strDescription = strDescription;
		this.m_strUnlockText = strUnlockText;
		this.m_needsToSync = false;

		this.m_secondsActive = secondsActive;
		this.m_texAvatar = texAvatar;
		this.m_value = val;
		this.m_isHidden = !isVisible;
	}
		
	/// <summary>
	/// Clears only the unlocked and displayed flags. m_needsToSync keeps its value.
	/// </summary>
	public virtual void Reset()
	{		
		m_isUnlocked = false;
		m_hasUnlockDisplayed = false;
	}

	/// <summary>
	/// Values 11 to 29 give Silver and 30 or more give Gold. Anything below 11, including 0 and
	/// negatives, falls through to Bronze. For example, 25 gives Silver and 30 gives Gold.
	/// </summary>
	public AchievementRank GetRank()
	{
		if ( this.m_value >= 11 && this.m_value <= 29 )
		{
			return AchievementRank.Silver;
		}
		else if ( this.m_value >= 30 )
		{
			return AchievementRank.Gold;
		}

		return AchievementRank.Bronze;
	}

	/// <summary>
	/// Marks the achievement the manager reports as currently on screen as displayed, so the next
	/// Save writes UnlockedAndDisplayed. It assumes the manager returns a non-null achievement.
	/// </summary>
	public static void DisplayFinishedCallback()
	{
		Achievement achievement = AchievementManager.GetInstance().GetDisplayedAchievementUnlock();
		achievement.m_hasUnlockDisplayed = true;
	}

	public void Display()
	{
	}

#region Cache/Load
	/// <summary>
	/// These integers are what gets persisted, so renumbering them would misread existing saves.
	/// Save never writes Invalid.
	/// </summary>
	private enum ESaveState
	{
		Invalid = 0,

		Locked = 1,
		Unlocked = 2,
		UnlockedAndDisplayed = 3,
	}
	
	/// <summary>
	/// Displayed is only recorded together with unlocked. An achievement flagged as displayed but
	/// not unlocked saves as Locked.
	/// </summary>
	public virtual void Save( RenleRen kvs)
	{
		Achievement.ESaveState saveState = ESaveState.Invalid;
		if (m_isUnlocked == true && m_hasUnlockDisplayed == true)
		{
			saveState = ESaveState.UnlockedAndDisplayed;
		}
		else if (m_isUnlocked == true)
		{
			saveState = ESaveState.Unlocked;
		}
		else
		{
			saveState = ESaveState.Locked;
		}
		
		kvs.SetInt(SaveLoadKey, (int)saveState );
	}

	protected string SaveLoadKey{ get{ return "Achievement." + m_strGameID; } }
	/// <summary>
	/// A missing key defaults to Locked. Locked, Invalid and unknown values hit the default case
	/// and leave both flags as they are, so Load never re-locks an achievement already unlocked in
	/// memory.
	/// </summary>
	public virtual void Load( RenleRen kvs)
	{
		Achievement.ESaveState saveState = (ESaveState)kvs.GetInt(SaveLoadKey, (int)Achievement.ESaveState.Locked );
		switch( saveState)
		{
		case Achievement.ESaveState.Unlocked:
			this.m_isUnlocked = true;
			break;
			
		case Achievement.ESaveState.UnlockedAndDisplayed:
			this.m_isUnlocked = true;
			this.m_hasUnlockDisplayed = true;
			break;
				
		default:
			// Handled through defaults
			break;
		}
	}	
#endregion
	
#region Sync
	/// <summary>
	/// When connected and the ID is mapped, the flag is cleared even if nothing was sent, for
	/// example while the achievement is still locked. An unmapped ID leaves the flag set.
	/// </summary>
	public void ReportUnlockedAchievementOnline( bool reportAll = false) // Don't want to send all achievements to pne every boot up, just the new ones
	{
		if ( !m_needsToSync && !reportAll)
		{
			return;
		}

		if ( PTInternet.IsConnected() == true)
		{
			string achievementID = string.Empty;
			if ( s_AchievementMapping.TryGetValue( m_strGameID, out achievementID) == true)
			{
				// GPG requires incemental achievements to remain locked
				if (IsIncremental == false && PercentComplete >= 100.0f)
				{
					PTGPGServicesManager.GetInstance().UnlockAchievement(achievementID);
				}

				m_needsToSync = false;
			}
		}
		else
		{
			AchievementManager.GetInstance().PendingOnlineNotifications = true;
		}
	}

	/// <summary>
	/// Increments of zero or less are ignored. Sending needs both a connection and authentication;
	/// otherwise the manager's pending flag is set. An unmapped ID only logs an error and does not
	/// set the pending flag.
	/// </summary>
	protected void ReportIncrementalAchievementOnline( int iIncrement = 1)
	{
        if (iIncrement > 0)
		{
			if ( PTInternet.IsConnected() == true && PTGPGServicesManager.GetInstance().IsAuthenticated() == true )
			{
                string achievementID = string.Empty;
				if ( s_AchievementMapping.TryGetValue( m_strGameID, out achievementID) == true)
				{
					Debug.Log("Achievement.IncrementAchievement() - achievementID " + achievementID + " " + PercentComplete + "%");

					PTGPGServicesManager.GetInstance().IncrementAchievement(achievementID, iIncrement);
				}
				else
				{
					Debug.LogError("Achievement.IncrementAchievement() - could not find achievementID for " + Name);
				}
			}
			else
			{
				AchievementManager.GetInstance().PendingOnlineNotifications = true;
			}
		}
	}
#endregion
}
