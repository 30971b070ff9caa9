/*
 * Rewards one wargear customisation — livery, pattern, emblem, paint or trim — named by an ID from
 * XML. The definition resolves its unlock ID from the wargear database. This happens lazily
 * through Validate or GetUnlockId, and Subset is skipped. Open uses the unlock ID that the
 * instance data found when it was updated and marks that unlock as unlocked.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class RewardDefCustomisation : RewardDef
{
	public enum ECustomisationType
	{
		Livery,
		Pattern,
		Emblem,
		Paint,
		Trim,
		Subset,
		Invalid
	};

	ECustomisationType m_type;
	string m_id;
	/// <summary>
	/// Not set by the constructor; filled by FindUnlockId, and stays null when no entry matches.
	/// </summary>
	string m_unlockId;

	public RewardDefCustomisation(XmlElement xml) : base(xml)
	{
		m_type = XmlUtil.GetEnum<ECustomisationType>(xml, "Type", ECustomisationType.Invalid);
		m_id = XmlUtil.GetString(xml, "ID", string.Empty);
	}

	public override RewardInstanceData CreateInstanceData()
	{
		return new RewardInstanceDataCustomisation();
	}

	public void PopulateInstanceData(RewardInstanceDataCustomisation instData)
	{
		instData.m_type = m_type;
		instData.m_id = m_id;
	}

	public override void Award(RewardInstance inst, ItemCrateType crateType)
	{
		inst.SetCrateType(crateType);
		GameData.GetInstance().GetRewardSystem().AddPendingReward(inst);
	}

	public override void Open(RewardInstance inst)
	{
		RewardInstanceDataCustomisation instData = inst.GetInstanceData() as RewardInstanceDataCustomisation;
		if (instData != null)
		{
			UnlockDefs udefs = GameData.GetInstance().GetUnlockDefs();
			// Reads m_unlockID from the instance data, not this definition's m_unlockId field.
			UnlockDef unlockDef = udefs.GetUnlockDef(instData.m_unlockID);
			unlockDef.MarkAsUnlocked();
		}
	}

	public string GetId()
	{
		return m_id;
	}

	public override void Validate()
	{
		// Subset entries do not name a single item, so no lookup is done for them; the
		// found/not-found result is ignored.
		if (m_type != ECustomisationType.Subset)
		{
			FindUnlockId();
		}
	}

	public string GetUnlockId()
	{
		// A null result is not cached, so an ID with no match is searched again on every call.
		if (m_unlockId == null)
		{
			FindUnlockId();
		}
		return m_unlockId;
	}

	private bool FindUnlockId()
	{
		switch (m_type)
		{
			case ECustomisationType.Livery:
				GetLiveryUnlockID(out m_unlockId, m_id);
				break;
			case ECustomisationType.Paint:
				// Paint IDs are tried in the primary palette first and then in the secondary one.
				// A primary match whose unlock ID is null also falls through to the secondary
				// search.
				GetColorUnlockID(out m_unlockId, m_id, WargearColorUsage.Primary);
				if (m_unlockId == null)
					GetColorUnlockID(out m_unlockId, m_id, WargearColorUsage.Secondary);
				break;
			case ECustomisationType.Trim:
				GetColorUnlockID(out m_unlockId, m_id, WargearColorUsage.Trim);
				break;
			case ECustomisationType.Pattern:
				GetPatternUnlockID(out m_unlockId, m_id);
				break;
			case ECustomisationType.Emblem:
				GetEmblemUnlockID(out m_unlockId, m_id);
				break;
		}

		return m_unlockId != null;
	}

	/// <summary>
	/// Linear search; the first entry with a matching ID wins, and unlockId is null when none
	/// matches.
	/// </summary>
	private bool GetColorUnlockID(out string unlockId, string colorId, WargearColorUsage usage)
	{
		List<WargearColor> colors = WargearDatabase.GetInstance().GetPalette(usage);
		for (int i = 0; i < colors.Count; i++)
		{
			if (colors[i].m_id == colorId)
			{
				unlockId = colors[i].m_unlockId;
				return true;
			}
		}
		unlockId = null;
		return false;
	}

	private bool GetLiveryUnlockID(out string unlockId, string id)
	{
		List<WargearLiveryData> liveries = WargearDatabase.GetInstance().GetLiveries();
		for (int i = 0; i < liveries.Count; i++)
		{
			if (liveries[i].m_id == id)
			{
				unlockId = liveries[i].m_unlockId;
				return true;
			}
		}
		unlockId = null;
		return false;
	}

	private bool GetEmblemUnlockID(out string unlockId, string id)
	{
		List<WargearTextureListEntry> list = WargearDatabase.GetInstance().GetEmblems();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].m_id == id)
			{
				unlockId = list[i].m_unlockId;
				return true;
			}
		}
		unlockId = null;
		return false;
	}

	private bool GetPatternUnlockID(out string unlockId, string id)
	{
		// Patterns are looked up only among the pattern maps of the livery "LC1".
		WargearLiveryData achievementLivery = WargearDatabase.GetInstance().GetLivery("LC1");
		List<WargearTextureListEntry> list = achievementLivery.m_patternMaps;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].m_id == id)
			{
				unlockId = list[i].m_unlockId;
				return true;
			}
		}
		unlockId = null;
		return false;
	}
}
