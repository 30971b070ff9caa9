/*
 * Owns every quest definition and the four quest slots. It picks new quests for the slots,
 * forwards game events to the active quests, and saves and loads all of them through the handlers
 * it registers with GameData. Process and HandleQuestEvent do nothing until the Quests feature is
 * unlocked, and they also stop while SetActive(false) is in force. Definitions are shared objects
 * that track global state such as the once-ever flag. Slots hold separate instances made with
 * Instantiate, so per-quest progress is never written into the definitions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestSystem
{
	List<QuestSlot>					m_questSlots = new List<QuestSlot>();
	PTSerializableList<QuestTypeBase> m_questDefs;
		
	bool							m_active = true;
	int								m_numActiveQuests = 0;
	int								m_numCompletedQuests = 0;
	
	public QuestSystem()
	{
		m_questDefs = QuestsData.Get().QuestDefs;
		
		ResetToInitialState();
		GameData.GetInstance().RegisterSaveGameHandlers( Load, Save );
		
		// Initialise the 4 quest slots
		m_questSlots.Add( new QuestSlot( this, EQuestSlot.Progress, 1, "STR_QUESTSLOT_PROGRESSION", false, "Quest_Progress", string.Empty ) );
		// Slots, in order: Progress from level 1, untimed; Daily from level 5, timed; Weekly from
		// level 15, timed; VIP from level 10, untimed.
		m_questSlots.Add( new QuestSlot( this, EQuestSlot.Daily, 5, "STR_QUESTSLOT_DAILY", true, "Quest_Daily", "STR_LEVELUPREWARD_QUESTSLOT_DAILY" ) );
		m_questSlots.Add( new QuestSlot( this, EQuestSlot.Weekly, 15, "STR_QUESTSLOT_WEEKLY", true, "Quest_Weekly", "STR_LEVELUPREWARD_QUESTSLOT_WEEKLY" ) );
		m_questSlots.Add( new QuestSlot( this, EQuestSlot.VIP, 10, "STR_QUESTSLOT_VIP", false, "Quest_VIP", "STR_LEVELUPREWARD_QUESTSLOT_VIP" ) );
	}

	/// <summary>
	/// Returns the unlock text ID of the first slot whose unlock level equals level exactly, or
	/// null when none does.
	/// </summary>
	public string GetQuestSlotUnlockStringId(int level)
	{
		for (int i = 0; i < m_questSlots.Count; i++)
		{
			if (m_questSlots[i].UnlockLevel() == level)
				return m_questSlots[i].GetUnlockDescriptionId();		
		}
		
		// No Quest slot found 
		return null;
	}
	
	
	public void Load( RenleRen kvs )
	{
		foreach ( QuestTypeBase questDef in m_questDefs )
		{
			questDef.LoadDef( kvs );
		}
		
		foreach ( QuestSlot questSlot in m_questSlots )
		{
			questSlot.Load( kvs );
		}
	}
	
	public void Save( RenleRen kvs )
	{
		foreach ( QuestTypeBase questDef in m_questDefs )
		{
			questDef.SaveDef( kvs );
		}
		
		foreach ( QuestSlot questSlot in m_questSlots )
		{
			questSlot.Save( kvs );
		}
	}
	
	public void ResetToInitialState()
	{
		for ( int i = 0 ; i < m_questDefs.Count ; ++i )
        {
			m_questDefs[i].Reset();
        }
	}
	
	public void Process()
	{
		GameData gameData = GameData.GetInstance();
		if (!gameData.IsFeatureUnlocked(GameData.FeatureAccess.Quests))
		{
			return;
		}
	
		if ( m_active )
		{
			// Both counts are rebuilt from scratch on every pass and cover unlocked slots only.
			m_numActiveQuests = 0;
			m_numCompletedQuests = 0;
			
			for ( int i = 0 ; i < m_questSlots.Count ; ++i )
			{
				QuestSlot questSlot = m_questSlots[i];
			
				if ( questSlot.IsUnlocked() )
				{
					// Completion is checked before refilling, so a slot whose quest was just
					// collected is cleared and refilled in the same pass.
					questSlot.CheckForCompletion();
					questSlot.CheckForNewQuest();
					
					QuestTypeBase quest = questSlot.GetQuest();
					
					if ( quest != null )
					{
						if ( questSlot.IsCompleted() )
						{
							++m_numCompletedQuests;
						}
						else
						{
							++m_numActiveQuests;
						}
					}
				}
			}
		}
	}
	
	public void HandleQuestEvent( EQuestEvent evt, object param1=null, object param2=null )
	{
		GameData gameData = GameData.GetInstance();
		if (!gameData.IsFeatureUnlocked(GameData.FeatureAccess.Quests))
		{
			return;
		}
	
		if( m_active )
		{
			for ( int i = 0 ; i < m_questSlots.Count ; ++i )
			{
				QuestSlot questSlot = m_questSlots[ i ];
				QuestTypeBase quest = questSlot.GetQuest();

				// Only quests that are still in progress, in unlocked slots, receive events.
				if ( quest != null && ( !quest.IsCompleted() && questSlot.IsUnlocked() ) )
				{
					quest.HandleQuestEvent( evt, param1, param2 );
				}
			}
		}
	}
	
	public QuestTypeBase CreateQuest( EQuestSlot slotType )
	{		
		List<QuestTypeBase> sourceQuests		= new List<QuestTypeBase>();
		float targetQuestWeight					= 0f;
		
		for ( int i = 0 ; i < m_questDefs.Count ; ++i )
		{
			// A candidate must allow this slot type, pass IsQuestValid, and not be the active
			// quest of any slot. This keeps two slots from running the same definition.
			if ( m_questDefs[i].IsQuestValidForSlot( slotType ) && m_questDefs[i].IsQuestValid() )
			{
				bool inUse = false;
				for ( int j = 0 ; j < m_questSlots.Count ; ++j )
				{
					QuestTypeBase test = m_questSlots[j].GetQuest();
					if ( test != null && ( m_questDefs[i].GetQuestDefID() == test.GetQuestDefID() ) )
					{
						inUse = true;
					}
				}
				
				if ( !inUse )
				{
					sourceQuests.Add( m_questDefs[i] );
					targetQuestWeight += m_questDefs[i].GetWeight();	
				}
			}
		}
		
		if ( sourceQuests.Count < 1 )
		{
			return null;
		}
		
		// Since we have no way to list quests that will be selected next we need to make sure that every day
		// the first only quest will be shown.
		if ( slotType == EQuestSlot.Progress )
		{
			// The progress slot is deterministic: it takes the first eligible definition in list
			// order.
			return sourceQuests[0].Instantiate( slotType );
		}
		
		// Weighted pick: each candidate owns a span of the total weight. With weights 1, 2 and 1
		// the total is 4, and a roll of 2.5 falls in the second span [1, 3]. A roll exactly on a
		// boundary goes to the earlier candidate.
		float randQuest = UnityEngine.Random.Range( 0f, targetQuestWeight );
		
		float weightLow = 0f;
		float weightHigh = 0f;
		for ( int i = 0 ; i < sourceQuests.Count ; ++i )
		{
			weightLow = weightHigh;
			weightHigh += sourceQuests[i].GetWeight();
			
			if ( randQuest >= weightLow && randQuest <= weightHigh )
			{
				return sourceQuests[ i ].Instantiate( slotType );
			}
		}
		
		return null;
	}

	public QuestTypeBase GetQuestDef( string id )
	{
		// Linear search by ID. Returns null if no definition matches.
		for ( int i = 0 ; i < m_questDefs.Count ; ++i )
		{
			if ( id == m_questDefs[i].GetQuestDefID() )
			{
				return m_questDefs[i];
			}
		}
		
		return null;
	}
	
	public List<QuestSlot> GetQuestSlots()
	{
		// Returns the live list, so changes a caller makes to it affect the system.
		return m_questSlots;
	}
	
	public int GetNumActiveQuests()
	{
		return m_numActiveQuests;
	}
	
	public int GetNumCompletedQuests()
	{
		return m_numCompletedQuests;
	}
	
	public void SetActive( bool active )
	{
		m_active = active;
	}
	
	public void OnDeath()
	{
		if ( m_active )
		{
			for ( int i = 0 ; i < m_questSlots.Count ; ++i )
			{
				QuestSlot questSlot = m_questSlots[i];
				QuestTypeBase quest = questSlot.GetQuest();
				
				// Only uncompleted quests that ask for it are reset when the player dies.
				if ( quest != null && !quest.IsCompleted() && quest.IsResetOnDeath() )
				{
					quest.Reset();
				}
			}
		}
	}
}
