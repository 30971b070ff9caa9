/*
 * Holds the data-driven settings for quests and the base quest class. One class plays two roles.
 * Definitions, built from QuestSettings, are kept by QuestSystem and track global state such as
 * the once-ever flag. Instances are created by a subclass's Instantiate through the copy
 * constructor, take a slot type, and track progress for that slot. The base class decides whether
 * a quest may be offered, by slot, platform, unlock level and once-ever state. It also scales
 * target counts by player level and slot, while subclasses supply the events, progress and text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public struct QuestSettings
{
	public string ID;
	public string UnlockAt;
	public string DisableOnPlatforms;
	
	public float Weight;
	public bool OnceEver;
	
	public bool SlotProgress;
	public bool SlotAlways;
	public bool SlotDaily;
	public bool SlotWeekly;
	public bool SlotVIP;
	
	public float DailyScale;
	public float WeeklyScale;
	
	/// <summary>
	/// The arguments come in a different order from the fields. For example, VIP comes after
	/// weekly, and disableOnPlatforms comes last.
	/// </summary>
	public QuestSettings( string id, string unlockAt, float weight, bool onceEver, bool progress, bool always, bool daily, bool weekly, bool VIP, float dailyScale, float weeklyScale, string disableOnPlatforms )
	{
		ID = id;
		UnlockAt = unlockAt;
		Weight = weight;
		OnceEver = onceEver;
		SlotProgress = progress;
		SlotAlways = always;
		SlotDaily = daily;
		SlotWeekly = weekly;
		DailyScale = dailyScale;
		SlotVIP = VIP;
		WeeklyScale = weeklyScale;
		DisableOnPlatforms = disableOnPlatforms;
	}
};

public class QuestTypeBase
{
	public enum EScreen
	{
		None,
		Campaign,
		Crafting,
		Wargear,
		Settings,
		Codex,
		Customisation,
		PeriodicChallenge,
		ViewKnight,
		FacebookConnect,
		FacebookInvite,
		Count
	}

	protected QuestSettings			m_settings;

	protected EQuestSlot			m_questSlot;
	
	protected bool					m_isQuestDef;
	protected bool					m_isCompleted;
	protected bool					m_neverAgain;
	protected bool					m_resetOnDeath;
	
	protected EScreen				m_screen;
	
	protected string				m_rewardId;
	
	public string RewardID
	{
		get { return m_rewardId; }
		set { m_rewardId = value; }
	}
	public EScreen Screen
	{
		get { return m_screen; }
		set { m_screen = value; }
	}
	public QuestSettings Settings
	{
		get { return m_settings; }
		set { m_settings = value; }
	}

    public QuestTypeBase()
    {
        m_isQuestDef = true;
    }
    public QuestTypeBase( QuestSettings settings )
    {
        m_settings = settings;
        m_isQuestDef = true;
    }

	/// <summary>
	/// The instance copies the settings, screen and reward ID. Completion and once-ever flags are
	/// not copied and start false.
	/// </summary>
	public QuestTypeBase( QuestTypeBase src, EQuestSlot slot )
	{
		m_questSlot = slot;
		
		m_settings = src.m_settings;
		m_isQuestDef = false;
		
		m_screen = src.m_screen;
		m_rewardId = src.m_rewardId;
	}
	
	// Creates a class of the same type with the specified reward type setup for use
	public virtual QuestTypeBase Instantiate( EQuestSlot slot )
	{
		return null;
	}

    public virtual bool IsQuestValid()
    {
        if ( m_neverAgain )
        {
            return false;
        }
		
		if(!IsAvailableOnThisPlatform())
		{
			return false;
		}
        
        // A quest locked behind a level becomes valid once any challenge in that level is cleared.
        // An ID that matches no level leaves the quest valid.
        if ( m_settings.UnlockAt != string.Empty )
        {
            GameDataLevel level = GameData.GetInstance().GetLevelByID( m_settings.UnlockAt );
            
            if ( level == null )
            {
                return true;
            }
            
            return level.IsAnyChallengeCleared();
        }
        
        return true;
    }
	
	private bool IsAvailableOnThisPlatform()
	{
		if(!string.IsNullOrEmpty(m_settings.DisableOnPlatforms))
		{			
			// Platforms not listed here are never disabled.
			switch ( Application.platform )
			{
				case RuntimePlatform.IPhonePlayer:
					return IsAvailableOnPlatform("iOS");

				case RuntimePlatform.tvOS :
					return IsAvailableOnPlatform("tvOS");					
					
				case RuntimePlatform.WSAPlayerX86:
				case RuntimePlatform.WSAPlayerX64:
				case RuntimePlatform.WSAPlayerARM:
					return IsAvailableOnPlatform("Win10");
					
				case RuntimePlatform.WindowsPlayer:
					return IsAvailableOnPlatform("Facebook");	
					
				case RuntimePlatform.Android:
					return IsAvailableOnPlatform("Android");
					
			}
		}
		return true;
	}
	
	private bool IsAvailableOnPlatform(string platformName)
	{
		// Entries are split on commas and matched exactly, with no trimming. "iOS,Android"
		// disables both platforms, but a space after the comma would prevent the second match.
		List<string> disableList = new List<string>( m_settings.DisableOnPlatforms.Split(',')); 
		
		if( disableList.Contains(platformName) )
		{
			return false;
		}
		return true;
	}
	
	// IsQuestValid is called when the QuestDef is updated - this causes the queued quests
	// to be updated when they're loaded. This doesn't make sense because we don't know whether
	// the supporting unlock has been done yet.
	public virtual bool IsQuestValidOnLoad()
	{
		// A weight of 0 has been used to temporally disable quests.
		float fWeight = GetWeight();
		if(fWeight == 0)
			return false;
		
		// Quests must override this if they want extra functionality
		return true;
	}
	
	public bool IsQuestValidForSlot( EQuestSlot slotType )
	{
		// Slot types without a check here accept every quest.
		if ( slotType == EQuestSlot.AlwaysOn && !m_settings.SlotAlways )
		{
			return false;
		}
		else if ( slotType == EQuestSlot.Daily && !m_settings.SlotDaily )
		{
			return false;
		}
		else if ( slotType == EQuestSlot.VIP && !m_settings.SlotVIP )
		{
			return false;
		}		
		else if ( slotType == EQuestSlot.Weekly && !m_settings.SlotWeekly )
		{
			return false;
		}
		else if ( slotType == EQuestSlot.Progress && !m_settings.SlotProgress )
		{
			return false;
		}
		
		return true;
	}
	
	// Called when the quest def is checking incoming events
	public virtual void OnQuestEvent( EQuestEvent evt, int param=0 )
	{
	}
	
	public virtual bool IsCompleted()
	{
		return m_isCompleted;
	}
	
	public virtual bool IsResetOnDeath()
	{
		return m_resetOnDeath;
	}
	
	public virtual bool IsRequiresInternetConnection()
	{
		return false;
	}
	
	public virtual void Load( RenleRen kvs, string prefix )
	{
	}
	
	public virtual void Save( RenleRen kvs, string prefix )
	{
	}
	
	public virtual string GetFormattedDescription()
	{
		return "[Not Implemented: " + m_settings.ID + "]";
	}
	
	public virtual string GetFormattedProgress()
	{
		return "[Progress]";
	}
	
	// Gets the 0-1 progress value for the progress bar
	public virtual float GetProgressBarValue()
	{
		return 0;
	}
	
	public virtual void HandleQuestEvent( EQuestEvent evt, object param1, object param2 )
	{
	}
	
	// Called when the quest def is loaded (usually on boot up) to load global data {eg. neverAgain}
	public virtual void LoadDef( RenleRen kvs )
	{
		if ( m_settings.OnceEver )
		{
			// The key is shared across all slots, for example "QuestDefs.<ID>.neverAgain".
			m_neverAgain = kvs.GetBool( "QuestDefs." + m_settings.ID + ".neverAgain", m_neverAgain );
		}
	}
	
	// Called when the quest def is saved to save global data
	public virtual void SaveDef( RenleRen kvs )
	{
		// Only a true value is ever written.
		if ( m_settings.OnceEver && m_neverAgain )
		{
			kvs.SetBool( "QuestDefs." + m_settings.ID + ".neverAgain", m_neverAgain );
		}
	}

	public void MarkAsCompleted()
	{
		if( m_settings.OnceEver )
		{
			m_neverAgain = true;
		}
	}

	protected int GenerateTargetCount( int min, int max, float randomFactor )
	{
		// Example: player level 20 with a cap of 40 gives 0.5. With randomFactor 0.1, the roll
		// gives a value in [0.4, 0.6], say 0.55, which is clamped to [0, 1]. Lerp(10, 50, 0.55) is
		// 32, and a daily scale of 0.5 makes it 16 before rounding. The result is never below 1.
		float playerLevelRatio = GameData.GetInstance().GetPlayerData().GetCurrentLevel() / (float)GameDataLevelling.GetPlayerLevelCap();
		
		float unboundedLevelScale = playerLevelRatio + UnityEngine.Random.Range( -randomFactor, randomFactor );
		
		float levelScale = Mathf.Clamp( unboundedLevelScale, 0f, 1f );
		
		float unscaledCount = Mathf.Lerp( min, max, levelScale );
		
		// m_questSlot is set only by the copy constructor, so slot scaling applies to instances.
		if ( m_questSlot == EQuestSlot.Daily )
		{
			unscaledCount *= m_settings.DailyScale;	
		}
		
		if ( m_questSlot == EQuestSlot.Weekly )
		{
			unscaledCount *= m_settings.WeeklyScale;	
		}
		
		int targetCount = Mathf.Max( 1, PTMath.RoundToNiceFriendlyInt( unscaledCount ) );
		return targetCount;
	}
	
	public virtual int GetTargetCount()
	{
		return 1;
	}
	
	/// <summary>
	/// Also clears the once-ever flag. When QuestSystem.ResetToInitialState calls this on
	/// definitions, retired once-ever quests become available again.
	/// </summary>
	public virtual void Reset()
	{
		m_isCompleted = false;
		m_neverAgain = false;
	}
	
	public string GetQuestDefID()
	{
		return m_settings.ID;
	}
	
	public float GetWeight()
	{
		return m_settings.Weight;
	}
	
	public string GetGoToString()
	{
		switch ( m_screen )
		{
			case EScreen.Campaign: return GameText.Get( "STR_CAMPAIGN_MAP", false );
			case EScreen.Crafting: return GameText.Get( "STR_CRAFTING", false );
			case EScreen.Wargear: return GameText.Get( "STR_WARGEAR", false );
			case EScreen.Settings: return GameText.Get( "STR_SETTINGS", false );
			case EScreen.Codex: return GameText.Get( "STR_CODEX", false );
			case EScreen.Customisation : return GameText.Get( "STR_CUSTOMISE", false );
			case EScreen.PeriodicChallenge : return GameText.Get ( "STR_EVENTS", false );
            case EScreen.ViewKnight : return GameText.Get( "STR_VIEW_KNIGHT", false );
            case EScreen.FacebookConnect:
            case EScreen.FacebookInvite: return GameText.Get ( "STR_FACEBOOK", false );
		}
		// Returned for None, Count and any screen not listed.
		return string.Empty;
	}
}
