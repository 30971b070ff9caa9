/*
 * Loads unlock definitions from XML, indexes them by ID and keeps each one's unlocked flag and
 * last-seen state in the save game. PostLoad builds the index and registers Load and Save as
 * save-game handlers, so it must run before lookups or saving. UnlockDef.GetUnlockState decides
 * whether an unlock is open, progress-locked or currency-locked, and it may set the unlocked flag
 * itself. Comparing that state with the stored last-seen state gives the number of unseen changes.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public class UnlockDefs : PTXmlResource
{
	[XmlAttribute("Type")]
	public string Type
	{
		get { return "UnlockDefs"; }
		set { }
	}

	private List<UnlockDef> m_unlockDefList = new List<UnlockDef>();

	public List<UnlockDef> UnlockDefList
	{
		get { return m_unlockDefList; }
		set { m_unlockDefList = value; }
	}

	Dictionary<string, UnlockDef> m_unlockDefDict = new Dictionary<string, UnlockDef>();

	public override void PostLoad()
	{
		m_unlockDefDict.Clear();
		for (int i = 0; i < UnlockDefList.Count; ++i)
		{
			// Add throws on a duplicate UnlockID, so IDs must be unique.
			m_unlockDefDict.Add(UnlockDefList[i].m_unlockId, UnlockDefList[i]);
		}

		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
		// The fallback definition returned for unknown IDs is forced to unlocked.
		m_defaultDef.m_isUnlocked = true;
	}

	public void Load(RenleRen kvs)
	{
		for(int defIdx = 0; defIdx < m_unlockDefList.Count; defIdx ++)
		{
			UnlockDef unlkDef = m_unlockDefList[defIdx];
			// Missing keys load as locked, with a last-seen state of Unlocked.
			unlkDef.m_isUnlocked = kvs.GetBool(string.Format("UnlockDefs.{0}", unlkDef.m_unlockId), false);
			unlkDef.m_lastSeenState = (UnlockState)kvs.GetInt(string.Format("UnlockDefs.{0}_lastseen", unlkDef.m_unlockId), (int)UnlockState.Unlocked);
		}
	}

	public void Save(RenleRen kvs)
	{
		for( int defIdx = 0; defIdx < m_unlockDefList.Count; defIdx ++ )
		{
			UnlockDef unlkDef = m_unlockDefList[defIdx];
			// A locked entry writes nothing, so it never overwrites an unlocked value that is
			// already stored.
			if( unlkDef.m_isUnlocked )
			{
				kvs.SetBool( string.Format("UnlockDefs.{0}", unlkDef.m_unlockId), true );
			}
			kvs.SetInt( string.Format("UnlockDefs.{0}_lastseen", unlkDef.m_unlockId), (int)unlkDef.m_lastSeenState );
		}
	}

	private UnlockDef m_defaultDef = new UnlockDef();
	/// <summary>
	/// An unknown ID returns the shared default definition, so the result is never null.
	/// </summary>
	public UnlockDef GetUnlockDef( string unlockID )
	{
		UnlockDef unlockDef = null;
		if( m_unlockDefDict.TryGetValue( unlockID, out unlockDef ) )
		{
			return unlockDef;
		}
		return m_defaultDef;
	}

	public List<UnlockDef> GetLockedDefs( string special )
	{
		// Matches the special string exactly, so an empty string selects locked definitions that
		// have no special requirement.
		return UnlockDefList.FindAll((UnlockDef t) => { return !t.m_isUnlocked && t.m_special == special; });
	}

	public List<UnlockDef> GetAllLockedDefs()
	{
		return UnlockDefList.FindAll((UnlockDef t) => { return !t.m_isUnlocked; });
	}

	public void UnlockAll()
	{
		foreach( UnlockDef unlockDef in UnlockDefList )
		{
			unlockDef.MarkAsUnlocked();
		}
		GameData.GetInstance().RequestSaveGame();
	}

	public int GetNumItemsUnlockedAtLevel( int level )
	{
		int numItems = 0;
		foreach( UnlockDef def in UnlockDefList )
		{
			if( def.m_level == level )
			{
				++numItems;
			}
		}
		return numItems;
	}

	public bool IsDefUnlocked( string unlockID )
	{
		UnlockDef unlockDef = null;
		if( m_unlockDefDict.TryGetValue( unlockID, out unlockDef ) )
		{
			return unlockDef.m_isUnlocked;
		}
		// Unlike GetUnlockDef, an unknown ID reports locked here.
		return false;
	}

	/// <summary>
	/// Returns true when no definition carries this special string.
	/// </summary>
	public bool IsAllItemsUnlocked( string special )
	{
		for( int i = 0; i < m_unlockDefList.Count; ++i )
		{
			if( m_unlockDefList[i].m_special == special && !m_unlockDefList[i].m_isUnlocked )
			{
				return false;
			}
		}

		return true;
	}

	public void RefreshUnlocksSeen()
	{
		foreach( UnlockDef unlockDef in UnlockDefList )
		{
			unlockDef.MarkAsSeen();
		}
	}

	public int GetNumUnlocksUnseen()
	{
		int numItems = 0;
		foreach( UnlockDef def in UnlockDefList )
		{
			if( def.GetUnseen() )
			{
				++numItems;
			}
		}

		return numItems;
	}
}

public class UnlockDef
{
	[XmlAttribute("UnlockID")]
	public string m_unlockId = string.Empty;

	[XmlAttribute("Level")]
	public int m_level = 0;

	[XmlAttribute("Special")]
	public string m_special = string.Empty;
	
	[XmlAttribute("SoftCurrency")]
	public int m_softCurrency = 0;
	
	[XmlAttribute("HardCurrency")]
	public int m_hardCurrency = 0;

	[XmlAttribute("VIP")]
	public int m_vip = 0;

	[XmlAttribute("Achievement")]
	public string m_achievementID = string.Empty;
	
	public bool m_isUnlocked = false;
	public UnlockState m_lastSeenState = UnlockState.Unlocked;

	public bool GetUnseen()
	{
		// Entries with an empty ID, such as the default definition, never count as unseen. Calling
		// GetUnlockState here can set m_isUnlocked as a side effect.
		if( string.IsNullOrEmpty(m_unlockId) ) return false;
		return m_lastSeenState != GetUnlockState();
	}

	public void MarkAsSeen()
	{
		m_lastSeenState = GetUnlockState();
	}

	public void MarkAsUnlocked()
	{
		m_isUnlocked = true;
	}

	public UnlockState GetUnlockState()
	{
		UnlockState unlockState = UnlockState.Unlocked;
		if( m_isUnlocked )
		{
			return unlockState;
		}

		// The checks do not stop early: any unmet requirement leaves the state ProgressLocked, and
		// cost is looked at only when every requirement is met.
		if( m_level > 0 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() < m_level )
		{
			unlockState = UnlockState.ProgressLocked;
		}
		if( m_special != string.Empty )
		{
			unlockState = UnlockState.ProgressLocked;
		}
		if( m_vip > 0 && GameData.GetInstance().GetPlayerData().GetVIPLevel() < m_vip )
		{
			unlockState = UnlockState.ProgressLocked;
		}
		if( m_achievementID != string.Empty )
		{
			Achievement achievement = AchievementManager.GetInstance().GetAchievement(m_achievementID);
			// An achievement ID that finds no achievement does not lock the entry.
			if( achievement != null && !achievement.IsUnlocked )
			{
				unlockState = UnlockState.ProgressLocked;
			}
		}
		
		if( unlockState == UnlockState.Unlocked )
		{
			// Example: with the level met, no other requirement and a SoftCurrency of 500, the
			// result is CurrencyLocked and m_isUnlocked stays false.
			if( m_hardCurrency > 0 || m_softCurrency > 0 )
			{
				return UnlockState.CurrencyLocked;
			}
		}

		// With no requirement or cost left, the definition is marked unlocked, and the next Save
		// stores it.
		if( unlockState == UnlockState.Unlocked )
		{
			m_isUnlocked = true;
		}
		
		return unlockState;
	}

	/// <summary>
	/// Returns text for the first unmet condition, checked in this order: level, VIP, achievement,
	/// special, then cost. This order differs from the order of checks in GetUnlockState.
	/// </summary>
	public string GetLockedText()
	{
		if( m_isUnlocked )
		{
			return "[NOT LOCKED!]";
		}
		if( m_level > 0 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() < m_level )
		{
			return string.Format(GameText.Get("STR_REQUIRESLEVELRED"), m_level );
		}
		if( m_vip > 0 && GameData.GetInstance().GetPlayerData().GetVIPLevel() < m_vip )
		{
			string vipLevel = GameText.RomanNumerals(m_vip);
			return string.Format(GameText.Get("STR_REQUIRESVIP"), vipLevel );
		}
		if( m_achievementID != string.Empty )
		{
			Achievement achievement = AchievementManager.GetInstance().GetAchievement(m_achievementID);
			if( achievement != null && !achievement.IsUnlocked )
			{
				return string.Format(GameText.Get("STR_REQUIRESACHIEVEMENTRED"), GameText.Get( achievement.Name ) );
			}
		}
		if( m_special != string.Empty )
		{
			return "<#ff2020>"+GameText.Get(m_special);
		}
		if( m_hardCurrency > 0 )
		{
			return GameText.GetCurrencyString( ECurrencyType.Hard, m_hardCurrency );
		}
		// Falls through to soft currency, including when both costs are zero.
		return GameText.GetCurrencyString( ECurrencyType.Soft, m_softCurrency );
	}

	/// <summary>
	/// Follows the same order as GetLockedText but skips cost, so a lock that is only about
	/// currency returns the not-progress-locked marker.
	/// </summary>
	public string GetLongProgressLockedText( string itemName )
	{
		if( m_isUnlocked )
		{
			return "[NOT LOCKED!]";
		}
		if( m_level > 0 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() < m_level )
		{
			return string.Format(GameText.Get("STR_REQUIRESLEVELLONG"), itemName, m_level );
		}
		if( m_vip > 0 && GameData.GetInstance().GetPlayerData().GetVIPLevel() < m_vip )
		{
			string vipLevel = GameText.RomanNumerals(m_vip);
			return string.Format(GameText.Get("STR_REQUIRESVIP_LONG"), itemName, vipLevel );
		}
		if( m_achievementID != string.Empty )
		{
			Achievement achievement = AchievementManager.GetInstance().GetAchievement(m_achievementID);
			if( achievement != null && !achievement.IsUnlocked )
			{
				return string.Format(GameText.Get("STR_REQUIRESSACHIEVEMENLONG"), itemName, GameText.Get( achievement.Name ) );
			}
		}
		if( m_special != string.Empty )
		{
			return GameText.Get(m_special+"_LONG");
		}

		return "[NOT PROGRESS LOCKED!]";
	}
}
