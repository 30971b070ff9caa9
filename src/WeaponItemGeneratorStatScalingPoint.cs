/*
 * Pairs a level with low- and high-quality weapon stats, either read from a Stats XML element with
 * LowQ and HighQ children or interpolated between two points.
 */
using System.Xml;

public class WeaponItemGeneratorStatScalingPoint
{
	// Init
	public WeaponItemGeneratorStatScalingPoint(XmlElement xml)
	{
		this.level = XmlUtil.GetInt(xml, "Level", 0);
		XmlNode xmlNode = xml.SelectSingleNode("LowQ");
		XmlNode xmlNode2 = xml.SelectSingleNode("HighQ");
		this.lowQualityStats = new WeaponItemGeneratorStats(xmlNode as XmlElement);
		this.highQualityStats = new WeaponItemGeneratorStats(xmlNode2 as XmlElement);
	}

	public WeaponItemGeneratorStatScalingPoint(WeaponItemGeneratorStatScalingPoint p0, WeaponItemGeneratorStatScalingPoint p1, int targetLevel)
	{
		float lerp = 0f;
		this.level = targetLevel;
		if (p1.level > p0.level)
		{
			// Levels 10 and 20 with target 15 give 0.5; equal or reversed levels leave 0, so p0's
			// stats are used.
			lerp = (float)(targetLevel - p0.level) / (float)(p1.level - p0.level);
		}
		this.lowQualityStats = new WeaponItemGeneratorStats(p0.lowQualityStats, p1.lowQualityStats, lerp);
		this.highQualityStats = new WeaponItemGeneratorStats(p0.highQualityStats, p1.highQualityStats, lerp);
	}

	public int level;
	public WeaponItemGeneratorStats lowQualityStats;
	public WeaponItemGeneratorStats highQualityStats;
}
