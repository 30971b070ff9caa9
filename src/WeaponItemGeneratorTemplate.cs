/*
 * Describes one weapon template read from XML and rolls its stats for a level and quality.
 * GetWeaponStats picks the pair of scaling points around the level, interpolates them, then places
 * each stat between the low- and high-quality values according to quality plus a small random
 * jitter.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class WeaponItemGeneratorTemplate
{
	// Init
	public WeaponItemGeneratorTemplate(XmlElement xml)
	{
		this.strId = XmlUtil.GetString(xml, "id", string.Empty);
		this.eSlot = XmlUtil.GetEnum<ItemSlot>(xml, "slot", ItemSlot.None);
		this.strName = XmlUtil.GetString(xml, "name", "STR_INVALID");
		this.subType = XmlUtil.GetEnum<ItemSubType>(xml, "subtype", ItemSubType.None);
		this.strSetID = XmlUtil.GetString(xml, "set", string.Empty);
		this.strAllowedQualities = XmlUtil.GetString(xml, "quality", string.Empty);
		// Minimum level defaults to 1; Stats children become scaling points in document order,
		// which GetWeaponStats searches as if their levels ascend.
		this.iMinLevel = XmlUtil.GetInt(xml, "minlevel", 1);
		XmlNodeList statsXml = xml.SelectNodes("Stats");
		for (int i = 0; i < statsXml.Count; i++)
		{
			this.statScalingPoints.Add(new WeaponItemGeneratorStatScalingPoint(statsXml[i] as XmlElement));
		}
	}
	// ----------------------------------------------------------------
	// Public methods
	// ----------------------------------------------------------------
	public WeaponItemGeneratorStats GetWeaponStats(int iLevel, ItemQuality eQuality, PTRandom seededRNG = null)
	{
		int index = 0;
		int index2 = 0;
		// One point is used twice, giving its own stats; no points makes the indexing below throw.
		// If no adjacent pair brackets the level, the loop ends on the last pair and the unclamped
		// interpolation extrapolates from it.
		if (this.statScalingPoints.Count > 1)
		{
			for (int i = 0; i < this.statScalingPoints.Count - 1; i++)
			{
				index = i;
				index2 = i + 1;
				if (iLevel >= this.statScalingPoints[index].level && iLevel <= this.statScalingPoints[index2].level)
				{
					break;
				}
			}
		}
		WeaponItemGeneratorStatScalingPoint point = new WeaponItemGeneratorStatScalingPoint(this.statScalingPoints[index], this.statScalingPoints[index2], iLevel);
		WeaponItemGeneratorStats weaponItemGeneratorStats = new WeaponItemGeneratorStats();
		WeaponItemGeneratorStats lowQualityStats = point.lowQualityStats;
		WeaponItemGeneratorStats highQualityStats = point.highQualityStats;
		// Quality value 2 gives 0.5, 0 gives 0 and 4 gives 1; each stat then draws its own jitter
		// of ±0.05 and is clamped to 0..1.
		float num = 0.5f + ((float)eQuality - 2f) * 0.25f;
		float num2 = Mathf.Clamp01(num + Random_Range(seededRNG, -0.05f, 0.05f));
		// The draw order is fixed, so a given seed reproduces the same stats only while this order
		// is kept.
		weaponItemGeneratorStats.fDamage = Mathf.Lerp(lowQualityStats.fDamage, highQualityStats.fDamage, num2);
		num2 = Mathf.Clamp01(num + Random_Range(seededRNG, -0.05f, 0.05f));
		weaponItemGeneratorStats.fBlastRadius = Mathf.Lerp(lowQualityStats.fBlastRadius, highQualityStats.fBlastRadius, num2);
		num2 = Mathf.Clamp01(num + Random_Range(seededRNG, -0.05f, 0.05f));
		weaponItemGeneratorStats.fSpeed = Mathf.Lerp(lowQualityStats.fSpeed, highQualityStats.fSpeed, num2);
		num2 = Mathf.Clamp01(num + Random_Range(seededRNG, -0.05f, 0.05f));
		weaponItemGeneratorStats.fReloadTime = Mathf.Lerp(lowQualityStats.fReloadTime, highQualityStats.fReloadTime, num2);
		num2 = Mathf.Clamp01(num + Random_Range(seededRNG, -0.05f, 0.05f));
		weaponItemGeneratorStats.fCapacity = Mathf.Lerp(lowQualityStats.fCapacity, highQualityStats.fCapacity, num2);
		num2 = Mathf.Clamp01(num + Random_Range(seededRNG, -0.05f, 0.05f));
		weaponItemGeneratorStats.fBlock = Mathf.Lerp(lowQualityStats.fBlock, highQualityStats.fBlock, num2);
		num2 = Mathf.Clamp01(num + Random_Range(seededRNG, -0.05f, 0.05f));
		weaponItemGeneratorStats.fStatBudget = Mathf.Lerp(lowQualityStats.fStatBudget, highQualityStats.fStatBudget, num2);
		return weaponItemGeneratorStats;
	}

	// ----------------------------------------------------------------
	// Internals
	// ----------------------------------------------------------------
	private float Random_Range(PTRandom seededRNG, float min, float max)
	{
		if (seededRNG != null)
		{
			return seededRNG.Range(min, max);
		}
		// Without a seeded RNG, Unity's global random is used, which the seed does not control.
		return UnityEngine.Random.Range(min, max);
	}

	public string strId;
	public ItemSlot eSlot;
	public string strName;
	private string strSubType;
	public ItemSubType subType;
	public string strSetID;
	public string strAllowedQualities;
	public int iMinLevel;
	/// <summary>
	/// Scratch flag written by WeaponItemGenerator.GenerateItem for its current call.
	/// </summary>
	public bool bValid;
	public List<WeaponItemGeneratorStatScalingPoint> statScalingPoints = new List<WeaponItemGeneratorStatScalingPoint>();
}
