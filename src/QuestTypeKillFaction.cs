/*
 * Counts kills of enemies whose score definition ID contains a faction string. Instantiate copies
 * the faction and count range for a slot, starting from zero with a target drawn from that range.
 * Load and Save keep only the count and target.
 */
using System;
using System.Linq;
using UnityEngine;

public class QuestTypeKillFaction : QuestTypeBase
{
	private string 	m_faction;
	private int 	m_minCount;
	private int 	m_maxCount;
	
	private int 	m_count;
	private int 	m_target;

	public QuestTypeKillFaction()
		: base()
	{
		m_isQuestDef = true;
		m_screen = EScreen.Campaign;
	}

	public QuestTypeKillFaction(QuestSettings settings, string faction, int minCount, int maxCount)
		: base(settings)
	{
		m_faction = faction;
		m_minCount = minCount;
		m_maxCount = maxCount;
		
		Settings = settings;
		m_isQuestDef = true;
		m_screen = EScreen.Campaign;
	}

	public QuestTypeKillFaction(QuestTypeKillFaction src, EQuestSlot slot)
		: base(src, slot)
	{
		m_faction = src.m_faction;
		m_minCount = src.m_minCount;
		m_maxCount = src.m_maxCount;
		
		m_count = 0;
		// Every slot instance draws its own target, so the faction stays fixed but the number of
		// kills needed varies.
		m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
	}	

	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeKillFaction(this, slot);
	}
	
	public override bool IsQuestValid()
	{
		if (base.IsQuestValid())
		{
			return true;
		}
		return false;
	}
	
	public override string GetFormattedDescription()
	{
		// The key is built from the faction in upper case, so faction text abc looks up
		// STR_QUEST_KILLFACTION_DESC_ABC.
		return GameText.Get("STR_QUEST_KILLFACTION_DESC_" + m_faction.ToUpper());
	}
	
	public override string GetFormattedProgress()
	{
		return string.Format(GameText.Get("STR_QUEST_KILLFACTION_PROGRESS"), m_count, m_target);
	}
	
	public override float GetProgressBarValue()
	{
		float factor = (float) m_count / (float) m_target;
		return factor;
	}
	
	public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
	{
		if (evt == EQuestEvent.Kill)
		{
			// Payloads that are not an AttackableObject, such as a boxed enum, give null here and
			// are ignored.
			AttackableObject killedObject = param1 as AttackableObject;
			if (killedObject != null)
			{
				// This is a case-sensitive substring test, so any ID that contains the faction
				// text counts, wherever the text appears.
				if (killedObject.ScoreDefID.Contains(m_faction))
				{
					m_count ++;
					if (m_count >= m_target)
					{
						m_isCompleted = true;
					}
				}
			}
		}
	}

	public override void Load(RenleRen kvs, string prefix)
	{
		m_count = kvs.GetInt(prefix + ".count", 0);
		m_target = kvs.GetInt(prefix + ".target", 0);
	}
	
	public override void Save(RenleRen kvs, string prefix)
	{
		kvs.SetInt(prefix + ".count", m_count);
		kvs.SetInt(prefix + ".target", m_target);
	}
	
	public override void Reset()
	{
		base.Reset();
		m_count = 0;
	}
	
	public override int GetTargetCount()
	{
		return m_target;
	}
	
	public string Faction
	{
		get { return m_faction; }
		set { m_faction = value; }
	}
	
	public int MinCount
	{
		get { return m_minCount; }
		set { m_minCount = value; }
	}

	public int MaxCount
	{
		get { return m_maxCount; }
		set { m_maxCount = value; }
	}
}
