/*
 * Describes a weapon name suffix: its text id, allowed qualities and a stat template string, each
 * defaulting to STR_INVALID; GetStatCount counts one character in that string.
 */
using System;
using System.Linq;
using System.Xml;

internal class WeaponItemGeneratorSuffix
{
	// Init
	public WeaponItemGeneratorSuffix(XmlElement xml)
	{
		this.strTextID = XmlUtil.GetString(xml, "text", "STR_INVALID");
		this.strAllowedQualities = XmlUtil.GetString(xml, "quality", "STR_INVALID");
		this.strStatTemplate = XmlUtil.GetString(xml, "stats", "STR_INVALID");
	}

	public int GetStatCount(char statID)
	{
		return this.strStatTemplate.Count((char x) => x == statID);
	}

	public string strTextID;
	public string strAllowedQualities;
	public string strStatTemplate;
}
