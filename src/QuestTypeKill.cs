/*
 * Counts kills of one broad enemy category, as the Kill event reports it: small humanoids,
 * vehicles or melee wins. Instantiate copies a definition for a slot with a fresh count and a
 * target drawn from the min-max range, and only the count and target are saved.
 */
using System;
using UnityEngine;

public class QuestTypeKill : QuestTypeBase
{
	public enum EType
	{
		None,
		SmallHumanoid,
		Vehicle,
		Melee
	};
	
	private EType	m_type;
	private int 	m_minCount;
	private int 	m_maxCount;
	
	private int 	m_count;
	private int 	m_target;

	public QuestTypeKill()
		: base()
	{
		m_isQuestDef = true;
		m_screen = EScreen.Campaign;
	}
	
	public QuestTypeKill(QuestTypeKill src, EQuestSlot slot)
		: base(src, slot)
	{
		m_type = src.m_type;
		m_minCount = src.m_minCount;
		m_maxCount = src.m_maxCount;
		
		m_count = 0;
		m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
	}	
	
	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeKill(this, slot);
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
		// EType.None has no text, so a None quest shows an empty description. Only Melee puts the
		// target into its text.
		switch(m_type)
		{
			case EType.SmallHumanoid:
				return GameText.Get("STR_QUEST_KILL_SMALL_HUMANOIDS");
			case EType.Vehicle:
				return GameText.Get("STR_QUEST_KILL_VEHICLES");
			case EType.Melee:
				return string.Format(GameText.Get("STR_QUEST_MELEEWINS_DESC"), m_target);
			default:
				return string.Empty;
		}
	}
	
	public override string GetFormattedProgress()
	{
		// Every type but Melee reuses the faction-kill progress key, which takes the count, then
		// the target.
		switch(m_type)
		{
			case EType.Melee:
				return string.Format(GameText.Get("STR_QUEST_MELEEWINS_PROGRESS"), m_count, m_target);
			default:
				return string.Format(GameText.Get("STR_QUEST_KILLFACTION_PROGRESS"), m_count, m_target);
		}
	}

	public override float GetProgressBarValue()
	{
		// With a target of 0 from Load's default, this returns NaN or infinity.
		float factor = (float) m_count / (float) m_target;
		return factor;
	}
	
	public override void HandleQuestEvent(EQuestEvent evt, object param1, object param2)
	{
		if (evt == EQuestEvent.Kill)
		{
			// The same Kill event may carry other payloads, such as an AttackableObject. The exact
			// type check skips them before the unboxing cast.
			if (param1 == null || param1.GetType() != typeof(EType))
			{
				return;
			}

			if (m_type == (EType)param1)
			{
				m_count ++;
				if (m_count >= m_target)
				{
					m_isCompleted = true;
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
	
	public EType Type
	{
		get { return m_type; }
		set { m_type = value; }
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
