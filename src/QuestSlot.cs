/*
 * Runs one quest slot: it holds the slot's active quest, whether that quest is completed, its
 * reward and, for timed slots, the time it expires. QuestSystem.Process calls CheckForCompletion
 * and then CheckForNewQuest each time it runs, so a completed quest stays in the slot until
 * CollectReward clears it. A new quest is then created on the next pass for untimed slots, or once
 * the expiry time passes for timed ones. Load and Save store the slot's state under the
 * "Quests.<slot>" key prefix.
 */
using System;

public class QuestSlot
{
	readonly QuestSystem		m_questSystem;
	readonly EQuestSlot			m_slot;
	readonly string				m_savePrefix;
	readonly int				m_unlockLevel;
	readonly string				m_slotNameStringId;
	readonly string				m_slotUnlockStringId;
	readonly bool				m_usesTimer;
	readonly string				m_rewardSetId;

	/// <summary>
	/// Null while the slot holds no quest. Set by CreateQuest or Load and cleared by CollectReward.
	/// </summary>
	QuestTypeBase				m_activeQuest;
	DateTime					m_expiryTime;
	bool						m_completed;
	/// <summary>
	/// Set by CheatSkip and cleared by the next CheckForCompletion or CheckForNewQuest that acts on
	/// it.
	/// </summary>
	bool						m_cheatSkip;
	RewardInstance				m_reward;

	
	public QuestSlot( QuestSystem sys, EQuestSlot slot, int unlockLevel, string slotNameStringId, bool usesTimer, string rewardSetId, string unlockStringId )
	{
		m_questSystem = sys;
		m_slot = slot;
		
		m_activeQuest = null;
		m_savePrefix = "Quests." + m_slot.ToString();
		m_cheatSkip = false;
		
		m_unlockLevel = unlockLevel;
		m_slotNameStringId = slotNameStringId;
		m_slotUnlockStringId = unlockStringId;
		m_usesTimer = usesTimer;
		// A time long past, so a timed slot with no saved expiry counts as expired and gets a
		// quest on its first CheckForNewQuest. Load also uses this as the fallback value.
		m_expiryTime = DateTime.Parse( "1900-01-01" );

		m_reward = null;
		m_rewardSetId = rewardSetId;
	}

	public string GetUnlockDescriptionId()
	{
		return m_slotUnlockStringId;
	}
	
	public int UnlockLevel()
	{
		return m_unlockLevel;
	}
	
	public void Load( RenleRen kvs )
	{
		// A locked slot reads nothing and keeps its constructed state.
		if ( IsUnlocked() )
		{
			string questDefID = kvs.GetString( m_savePrefix + ".questDef", string.Empty );
			QuestTypeBase questDef = m_questSystem.GetQuestDef( questDefID );
			if ( questDef != null )
			{
				m_completed = kvs.GetBool( m_savePrefix + ".completed", false );
			
				// The stored ID names a definition. A fresh instance is made from it and then
				// reads its own saved progress under the same prefix.
				m_activeQuest = questDef.Instantiate( m_slot );
				m_activeQuest.Load( kvs, m_savePrefix );
				m_reward = new RewardInstance( kvs, m_savePrefix );
			}
			else
			{
				m_activeQuest = null;
			}

			// Drops a loaded quest that no longer passes IsQuestValidOnLoad, for example a
			// definition whose weight is now 0.
			if (m_activeQuest != null && !m_activeQuest.IsQuestValidOnLoad())
			{
				m_activeQuest = null;
			}
			
			if ( m_usesTimer )
			{
				m_expiryTime = kvs.GetDateTime( m_savePrefix + ".expiry", m_expiryTime );
			}
		}
	}
	
	public void Save( RenleRen kvs )
	{
		if ( m_activeQuest != null )
		{
			kvs.SetString( m_savePrefix + ".questDef", m_activeQuest.GetQuestDefID() );
			kvs.SetBool( m_savePrefix + ".completed", m_completed );
			
			m_activeQuest.Save( kvs, m_savePrefix );

			if( m_reward != null )
			{
				m_reward.Save( kvs, m_savePrefix );
			}
		}
		else
		{
			// Writing an empty ID records that the slot was empty, replacing any quest ID saved
			// earlier.
			kvs.SetString( m_savePrefix + ".questDef", string.Empty );
		}
		
		if ( m_usesTimer )
		{
			kvs.SetDateTime( m_savePrefix + ".expiry", m_expiryTime );	
		}
	}
	
	public void CreateQuest()
	{
		// Clearing first matters: QuestSystem.CreateQuest skips definitions in use by any slot's
		// active quest, and this slot's old quest would otherwise count.
		m_activeQuest = null;
		m_activeQuest = m_questSystem.CreateQuest( m_slot );
		m_completed = false;
		
		if ( m_activeQuest != null && m_usesTimer )
		{
			// The expiry is measured from the start of today's UTC date.
			m_expiryTime = PTAntiCheatTime.GetDeviceDateTimeUTC().Date;
			if ( m_slot == EQuestSlot.Daily )
			{
				m_expiryTime = m_expiryTime.AddDays( 1 );
			}
			else
			{
				// Moves back to this week's Monday and then adds 7 days, giving next Monday at
				// 00:00. Wednesday: 3 - 1 = 2, so 2 days back, then +7. Sunday: 0 - 1 = -1, which
				// becomes 6, so 6 days back, then +7, which is the next day.
				int days = (int)m_expiryTime.DayOfWeek - (int)DayOfWeek.Monday; // DayOfWeek enum starts with Sunday...
				if ( days < 0 )
				{
					days += 7;
				}
				m_expiryTime = m_expiryTime.AddDays( days * -1 ).Date;
				m_expiryTime = m_expiryTime.AddDays( 7 );
			}
		}

		if ( m_activeQuest != null )
		{
			GameData gameData = GameData.GetInstance();
			RewardSystem rewardSystem = gameData.GetRewardSystem();
			int playerLevel = gameData.GetPlayerData().GetCurrentLevel();

			// The progress set looks up the reward named by the quest's RewardID. Other sets
			// create a reward from the slot's reward set ID alone.
			if ( m_rewardSetId.Equals( "Quest_Progress" ) )
			{
				m_reward = rewardSystem.GetRewardInstance( m_rewardSetId, m_activeQuest.RewardID, playerLevel, 0, false );
			}
			else
			{
				m_reward = rewardSystem.CreateRewardInstance( m_rewardSetId, null, playerLevel, false );
			}
			
			Analytics analytics = Analytics.GetCastedInstance();
			analytics.RecordEvent_QuestActivated( this );
		}
	}
	
	public void CheckForNewQuest()
	{
		bool expired = false;
		
		if ( m_usesTimer )
		{
			expired = PTAntiCheatTime.GetDeviceDateTimeUTC() >= m_expiryTime;
		}
		
		if ( !m_completed )
		{
			// A completed quest is never replaced here, even after its timer runs out. An untimed
			// slot gets a new quest as soon as it is empty, while a timed slot waits for expiry or
			// a cheat skip.
			if ( m_cheatSkip || expired || ( m_activeQuest == null && !m_usesTimer ) )
			{
				m_cheatSkip = false;
				CreateQuest();
			}
		}
	}
	
	public void CheckForCompletion()
	{
		if ( m_activeQuest != null )
		{
			if ( !m_completed )
			{
				// A pending cheat skip forces the quest to count as completed. The notification,
				// achievement and analytics calls below run once, on the pass where the flag first
				// becomes true.
				m_completed = m_activeQuest.IsCompleted() || m_cheatSkip;
				
				if ( m_completed )
				{
					PTUINotification notification = PTUINotificationManager.GetListedNotification( "UIQuestCompleteNotification" );
					UIQuestCompleteNotificationData notificationData = new UIQuestCompleteNotificationData( notification, m_activeQuest, m_slot );
					PTUINotificationManager.QueueEntry( notificationData );
					AchievementManager.GetInstance().OnQuestCompleted();
					
					Analytics analytics = Analytics.GetCastedInstance();
					analytics.RecordEvent_QuestCompleted( this );
				}
			}
			
			m_cheatSkip = false;
		}
		else
		{
			// Resets the flag once the quest has been collected, which lets CheckForNewQuest
			// refill the slot.
			m_completed = false;
		}
	}
	
	public void CollectReward()
	{
		if ( m_activeQuest != null && m_completed )
		{
			string itemName = m_activeQuest.GetQuestDefID();
			int itemCount = m_activeQuest.GetTargetCount();
			
			// Builds the analytics item name, for example an ID with a target of 25 becomes "ID
			// (25)".
			if ( itemCount > 1 )
			{
				itemName += " (" + itemCount + ")";
			}

			PTDeltaDNAProducts products = AnalyticsHelper.CreateProducts( new RewardInstance[] { m_reward } );

			PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction( "Quest Collect", itemName, Analytics.GenerateID(), ECurrencyType.Soft, 0, products );
			
			Analytics analytics = Analytics.GetCastedInstance();
			analytics.RecordEvent_Transaction ( transaction, false );

			m_reward.Award( ItemCrateType.QuestReward );			

			// Marks the shared definition, not the slot's instance, so a once-ever quest is
			// excluded from later picks by IsQuestValid.
			QuestTypeBase questDef = m_questSystem.GetQuestDef( m_activeQuest.GetQuestDefID() );
			questDef.MarkAsCompleted();
			
			m_activeQuest = null;
		}
	}
	
	public bool IsCompleted()
	{
		return m_completed;
	}
	
	public QuestTypeBase GetQuest()
	{
		return m_activeQuest;
	}

	public RewardInstance GetReward()
	{
		return m_reward;
	}

	public bool IsUnlocked()
	{
		int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
	
		// VIP quests need both appropriate player level  and to be unlocked
		if( m_slot == EQuestSlot.VIP )
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			// A VIP slot also needs the player's VIP level to be at least Initiate.
			if (playerLevel >= m_unlockLevel && playerData.GetVIPLevel() >= (int)VIP_SystemConstants.eVIPLevels.Initiate)
			{
				return true;
			}
		}
		else
		{
			return (playerLevel >= m_unlockLevel);
		}
	
	
		return false;
	}
	
	public string GetLockedMessage()
	{
		if ( m_slot == EQuestSlot.VIP )
		{
			return string.Format( GameText.Get( "STR_QUESTSLOT_UNLOCKSAT_VIP", false ), m_unlockLevel );
		}
		else
		{
			return string.Format( GameText.Get( "STR_QUESTSLOT_UNLOCKSAT", false ), m_unlockLevel );
		}
	}
	
	public string GetNoQuestMessage()
	{
		bool expired = false;
		
		if ( m_usesTimer )
		{
			// True while the expiry is still in the future. In that case the message shows the
			// time left until a new quest is due.
			expired = PTAntiCheatTime.GetDeviceDateTimeUTC() < m_expiryTime;
		}
	
		if ( expired )
		{
			TimeSpan timeForNewQuest = m_expiryTime - PTAntiCheatTime.GetDeviceDateTimeUTC();
			return string.Format( GameText.Get( "STR_QUESTSLOT_MOREINTIME", false ), ScoreData.FormatTimeSpan( timeForNewQuest, false ) );
		}
		else
		{
			return GameText.Get( "STR_QUESTSLOT_MORESOON", false );
		}
	}
	
	public bool UsesTimer()
	{
		return m_usesTimer;
	}
	
	public string GetTimerString()
	{
		if ( m_usesTimer )
		{
			TimeSpan timeToExpiry = m_expiryTime - PTAntiCheatTime.GetDeviceDateTimeUTC();
			if ( timeToExpiry.TotalSeconds >= 0 )
			{
				return ScoreData.FormatTimeSpan( timeToExpiry, false );
			}
		}
		
		// Shown for untimed slots and once the expiry time has passed.
		return "-:--:--";
	}
	
	public string GetTitle()
	{
		return GameText.Get( m_slotNameStringId, false );
	}
	
	public EQuestSlot GetQuestSlotType()
	{
		return m_slot;
	}
	
	public void CheatSkip()
	{
		// Takes effect on the next Process pass. If the slot has an uncompleted quest, it is
		// completed; if the slot is empty, a new quest is created.
		m_cheatSkip = true;
	}
}
