/*
 * Holds one item definition parsed from an Item element of the item database: id, slot, allowed
 * qualities, drop flag, level range, stat distribution letters and style. For weapons it also
 * holds a template name and per-stat modifiers. ItemDatabase filters picks by the slot, drop flag,
 * level range, quality string and IsPVP.
 */
using System.Xml;

public class ItemDatabaseItem
{
	public string m_id = string.Empty;
	public ItemSlot m_slot;
	/// <summary>
	/// A string of quality digits; GetDefaultQuality reads only its first character.
	/// </summary>
	public string m_qualities = "0";
	public string m_name = string.Empty;
	public bool m_randomDrop = true;
	public int m_minLevel = 1;
	public int m_maxLevel = 1;
	public string m_statDistribution = string.Empty;
	public string m_setId = "t1";
	public string m_primaryColor = string.Empty;
	public string m_secondaryColor = string.Empty;

	public string m_template = string.Empty;

	public ItemDatabaseStatModifier m_damageModifier;
	public ItemDatabaseStatModifier m_speedModifier;
	public ItemDatabaseStatModifier m_capacityModifier;
	public ItemDatabaseStatModifier m_reloadTimeModifier;
	public ItemDatabaseStatModifier m_statBudgetModifier;
	public ItemDatabaseStatModifier m_blockModifier;
	public ItemDatabaseStatModifier m_blastRadiusModifier;

	/// <summary>
	/// The XML defaults differ from some field initializers: maxlevel falls back to 50, and a Style
	/// element without a set attribute gives an empty set ID, so t1 remains only when there is no
	/// Style element.
	/// </summary>
	public ItemDatabaseItem(XmlElement xmlItem, ItemGenerator itemGen)
	{
		// Item attributes
		m_id = XmlUtil.GetString(xmlItem, "id", string.Empty);
		m_slot = XmlUtil.GetEnum<ItemSlot>(xmlItem, "slot", ItemSlot.None);
		m_qualities = XmlUtil.GetString(xmlItem, "quality", "0");
		m_name = XmlUtil.GetString(xmlItem, "name", string.Empty);

		// Details element 
		XmlElement xmlDetails = xmlItem.SelectSingleNode("Details") as XmlElement;

		m_randomDrop = XmlUtil.GetBool(xmlDetails, "drop", true);
		m_minLevel = XmlUtil.GetInt(xmlDetails, "minlevel", 1);
		m_maxLevel = XmlUtil.GetInt(xmlDetails, "maxlevel", 50);
		// The letters in this string decide IsPVP.
		m_statDistribution = XmlUtil.GetString(xmlDetails, "stats", string.Empty);

		// Style element 
		XmlElement xmlStyle = xmlItem.SelectSingleNode("Style") as XmlElement;
		if (xmlStyle != null)
		{
			m_setId = XmlUtil.GetString(xmlStyle, "set", string.Empty);
			m_primaryColor = XmlUtil.GetString(xmlStyle, "cola", string.Empty);
			m_secondaryColor = XmlUtil.GetString(xmlStyle, "colb", string.Empty);
		}

		// Weapon element
		XmlElement xmlWeapon = (xmlItem.SelectSingleNode("Weapon") as XmlElement);
		if (xmlWeapon != null)
		{
			m_template = XmlUtil.GetString(xmlWeapon, "template", string.Empty);

			// override the slot with what's in the template
			WeaponItemGeneratorTemplate template = itemGen.GetWeaponTemplate(m_template);
			m_slot = template.eSlot;

			// Stat modifiers are created only for definitions with a Weapon element and stay null
			// otherwise.
			m_damageModifier = ItemDatabaseStatModifier.CreateFromXml(xmlWeapon, "damage");
			m_speedModifier = ItemDatabaseStatModifier.CreateFromXml(xmlWeapon, "speed");
			m_capacityModifier = ItemDatabaseStatModifier.CreateFromXml(xmlWeapon, "capacity");
			m_reloadTimeModifier = ItemDatabaseStatModifier.CreateFromXml(xmlWeapon, "reload");
			m_statBudgetModifier = ItemDatabaseStatModifier.CreateFromXml(xmlWeapon, "statbudget");
			m_blockModifier = ItemDatabaseStatModifier.CreateFromXml(xmlWeapon, "block");
			m_blastRadiusModifier = ItemDatabaseStatModifier.CreateFromXml(xmlWeapon, "blastradius");
		}
	}

	/// <summary>
	/// Maps the first digit of the quality string, e.g. "23" gives Superior; an empty string, '0'
	/// or any other character gives Common.
	/// </summary>
	public ItemQuality GetDefaultQuality()
	{
		if (m_qualities == null || m_qualities.Length < 1)
		{
			return ItemQuality.Common;
		}

		char firstQual = m_qualities[0];

		if (firstQual == '1')
		{
			return ItemQuality.Reinforced;
		}
		else if (firstQual == '2')
		{
			return ItemQuality.Superior;
		}
		else if (firstQual == '3')
		{
			return ItemQuality.Masterwork;
		}
		else if (firstQual == '4')
		{
			return ItemQuality.Artifact;
		}
		else
		{
			return ItemQuality.Common;
		}
	}

	public bool IsWeapon()
	{
		return (m_slot == ItemSlot.Weapon_Cannon ||
				m_slot == ItemSlot.Weapon_Gun ||
				m_slot == ItemSlot.Weapon_Carapace ||
				m_slot == ItemSlot.Weapon_Melee);
	}

	/// <summary>
	/// Any of the letters p, r, g or f in the stat distribution marks the definition as PVP,
	/// case-sensitively; PickItem uses this to keep PVP and non-PVP definitions apart.
	/// </summary>
	public bool IsPVP()
	{
		return (m_statDistribution.Contains("p") ||
				m_statDistribution.Contains("r") ||
				m_statDistribution.Contains("g") ||
				m_statDistribution.Contains("f"));
	}
}
