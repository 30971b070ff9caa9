/*
 * Counts player kills made with a weapon of one subtype. A Kill event must carry the killed
 * AttackableObject and an AttackInfo. The attack's slot picks which of the player's equipped
 * weapon subtypes, read from player stats, is compared with the quest's subtype. Instantiate
 * copies a definition for a slot with a fresh count and a drawn target, and only the count and
 * target are saved.
 */
using System;
using UnityEngine;

public class QuestTypeKillWithSpecificWeapon : QuestTypeBase
{
	private ItemSubType m_weaponSubtype;
	private int 	m_minCount;
	private int 	m_maxCount;
	
	private int 	m_count;
	private int 	m_target;

	public QuestTypeKillWithSpecificWeapon()
		: base()
	{
		m_isQuestDef = true;
		m_screen = EScreen.Campaign;
	}

	public QuestTypeKillWithSpecificWeapon(QuestSettings settings, ItemSubType weaponSubtype, int minCount, int maxCount)
		: base(settings)
	{
		m_weaponSubtype = weaponSubtype;
		m_minCount = minCount;
		m_maxCount = maxCount;
		
		Settings = settings;
		m_isQuestDef = true;
		m_screen = EScreen.Campaign;
	}

	public QuestTypeKillWithSpecificWeapon(QuestTypeKillWithSpecificWeapon src, EQuestSlot slot)
		: base(src, slot)
	{
		m_weaponSubtype = src.m_weaponSubtype;
		m_minCount = src.m_minCount;
		m_maxCount = src.m_maxCount;
		
		m_count = 0;
		m_target = GenerateTargetCount(m_minCount, m_maxCount, 0.075f);
	}	

	public override QuestTypeBase Instantiate(EQuestSlot slot)
	{
		return new QuestTypeKillWithSpecificWeapon(this, slot);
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
		// The subtype's enum name in upper case completes the description key, which takes the
		// target as argument 0.
		return string.Format(GameText.Get("STR_QUEST_KILLWITHSPECIFICWEAPON_DESC_" + m_weaponSubtype.ToString().ToUpper()), m_target);
	}
	
	public override string GetFormattedProgress()
	{
		return string.Format(GameText.Get("STR_QUEST_KILLWITHSPECIFICWEAPON_PROGRESS"), m_count, m_target);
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
			// Parameters are KilledObject and AttackInfo (weapon subtype etc)
			PlayerStats playerStats = GameData.GetInstance().GetPlayerData().GetStats();
			
			AttackableObject killedObject = param1 as AttackableObject;
			if (killedObject != null)
			{
				AttackInfo attackInfo = param2 as AttackInfo;
				// Kills from any source other than the player, or without attack info, are
				// ignored.
				if (attackInfo != null &&
					attackInfo.Source == AttackSource.Player)
				{
					// An attack has one slot, so at most one of these terms can be true, and a
					// slot outside the four weapon slots never matches. Example: a melee kill
					// counts only when the stats' melee subtype equals the quest's subtype.
					bool fulfillsCriteria = false;
					fulfillsCriteria |= attackInfo.Slot == ItemSlot.Weapon_Gun && m_weaponSubtype == playerStats.m_gunSubtype;
					fulfillsCriteria |= attackInfo.Slot == ItemSlot.Weapon_Cannon && m_weaponSubtype == playerStats.m_cannonSubtype;
					fulfillsCriteria |= attackInfo.Slot == ItemSlot.Weapon_Carapace && m_weaponSubtype == playerStats.m_carapaceSubtype;
					fulfillsCriteria |= attackInfo.Slot == ItemSlot.Weapon_Melee && m_weaponSubtype == playerStats.m_meleeSubtype;
					
					if (fulfillsCriteria)
					{
						m_count++;
						if (m_count >= m_target)
						{
							m_isCompleted = true;
						}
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
	
	public ItemSubType WeaponSubType
	{
		get { return m_weaponSubtype; }
		set { m_weaponSubtype = value; }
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
