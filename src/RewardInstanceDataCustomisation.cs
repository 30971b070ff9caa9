/*
 * Per-grant data for a customisation reward. UpdateData copies type and ID from the definition,
 * then looks the item up in the wargear database. From that entry it fills a type label, a name
 * string, a thumbnail or UI colour, and the unlock ID. Each lookup helper stops at the first
 * matching ID; if none matches, the fields it would set are left unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardInstanceDataCustomisation : RewardInstanceData
{
	public RewardDefCustomisation.ECustomisationType m_type;
	public string m_id;
	public string m_typeStringID;
	public string m_nameStringID;
	public Texture2D m_thumbnail;
	public Color m_uiColor;
	public string m_unlockID;

	public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
	{
		base.UpdateData(inst, seed, scalingLevel);
		RewardDefCustomisation def = inst.GetRewardDef() as RewardDefCustomisation;
		if (def != null)
		{
			def.PopulateInstanceData(this);
		}

		// Cleared first, so an ID that is not found leaves no unlock ID for Open.
		m_unlockID = null;

		// Subset and Invalid both land in the default branch and get only the placeholder label.
		switch (m_type)
		{
			case RewardDefCustomisation.ECustomisationType.Livery:
				m_typeStringID = "STR_CUSTOMISATIONREWARD_LIVERY";
				GetLiveryDetails(m_id);
				break;
			case RewardDefCustomisation.ECustomisationType.Pattern:
				m_typeStringID = "STR_CUSTOMISATIONREWARD_PATTERN";
				GetPatternDetails(m_id);
				break;
			case RewardDefCustomisation.ECustomisationType.Emblem:
				m_typeStringID = "STR_CUSTOMISATIONREWARD_EMBLEM";
				GetEmblemDetails(m_id);
				break;
			case RewardDefCustomisation.ECustomisationType.Paint:
				m_typeStringID = "STR_CUSTOMISATIONREWARD_PAINT";
				// Emptied so that the check below can tell whether the primary palette matched. A
				// primary match with an empty name also falls through to the secondary palette.
				m_nameStringID = string.Empty;
				GetColorDetails(m_id, WargearColorUsage.Primary, false);
				if (m_nameStringID == string.Empty)
					GetColorDetails(m_id, WargearColorUsage.Secondary, true);
				break;
			case RewardDefCustomisation.ECustomisationType.Trim:
				m_typeStringID = "STR_CUSTOMISATIONREWARD_TRIM";
				GetColorDetails(m_id, WargearColorUsage.Trim, true);
				break;
			default:
				m_typeStringID = "[Invalid Item Type]";
				break;
		}
	}
	void GetColorDetails(string id, WargearColorUsage usage, bool assertIfMissing)
	{
		List<WargearColor> colors = WargearDatabase.GetInstance().GetPalette(usage);
		for (int i = 0; i < colors.Count; i++)
		{
			if (colors[i].m_id == id)
			{
				m_nameStringID = colors[i].m_name;
				// Colours have no thumbnail; the UI shows m_uiColor instead, which GetKeyColor
				// returns.
				m_thumbnail = null;
				m_uiColor = colors[i].m_uiColor;
				m_unlockID = colors[i].m_unlockId;
				return;
			}
		}
	}

	void GetLiveryDetails(string id)
	{
		List<WargearLiveryData> liveries = WargearDatabase.GetInstance().GetLiveries();
		for (int i = 0; i < liveries.Count; i++)
		{
			if (liveries[i].m_id == id)
			{
				m_nameStringID = liveries[i].m_name;
				m_thumbnail = WargearDatabase.GetInstance().LoadLiveryThumbnail(liveries[i]);
				m_unlockID = liveries[i].m_unlockId;
				return;
			}
		}
	}

	void GetEmblemDetails(string id)
	{
		List<WargearTextureListEntry> list = WargearDatabase.GetInstance().GetEmblems();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].m_id == id)
			{
				m_nameStringID = list[i].m_name;
				m_thumbnail = WargearDatabase.GetInstance().LoadEmblemThumbnail(list[i]);
				m_unlockID = list[i].m_unlockId;
				return;
			}
		}
	}

	void GetPatternDetails(string id)
	{
		// Pattern ids are not part of the database, they are unique to each livery.
		// So we need to find the relevant list from the relevant livery.
		// Currently, it seems that is always going to be the "Achievement Livery"
		// which has the livery id: LC1
		WargearLiveryData achievementLivery = WargearDatabase.GetInstance().GetLivery("LC1");
		List<WargearTextureListEntry> list = achievementLivery.m_patternMaps;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].m_id == id)
			{
				m_nameStringID = list[i].m_name;
				m_thumbnail = WargearDatabase.GetInstance().LoadPatternThumbnail(list[i]);
				m_unlockID = list[i].m_unlockId;
				return;
			}
		}
	}

	/// <summary>
	/// Only the paint and trim lookups set this, so other customisation types keep the field's
	/// existing value.
	/// </summary>
	public override Color GetKeyColor()
	{
		return m_uiColor;
	}

	public override Sprite GetSmallSprite()
	{
		// No small sprite or backing art is provided; display relies on the thumbnail and colour
		// fields.
		return null;
	}

	public override Sprite GetBackingArt()
	{
		return null;
	}
}
