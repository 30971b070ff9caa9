/*
 * Seven weapon stat values, read from XML by name with 0 as the default, or interpolated between
 * two stat sets; the empty constructor leaves them all 0.
 */
using System.Xml;

public class WeaponItemGeneratorStats
{
	// Init
	public WeaponItemGeneratorStats()
	{
	}

	public WeaponItemGeneratorStats(XmlElement xml)
	{
		this.fDamage = XmlUtil.GetFloat(xml, "damage", 0f);
		this.fSpeed = XmlUtil.GetFloat(xml, "speed", 0f);
		this.fReloadTime = XmlUtil.GetFloat(xml, "reloadtime", 0f);
		this.fCapacity = XmlUtil.GetFloat(xml, "capacity", 0f);
		this.fBlock = XmlUtil.GetFloat(xml, "block", 0f);
		this.fBlastRadius = XmlUtil.GetFloat(xml, "blastradius", 0f);
		this.fStatBudget = XmlUtil.GetFloat(xml, "statbudget", 0f);
	}

	public WeaponItemGeneratorStats(WeaponItemGeneratorStats p0, WeaponItemGeneratorStats p1, float lerp)
	{
		// Unclamped, so a factor outside 0 to 1 extrapolates: damage 10 and 20 with factor 1.5
		// gives 25.
		this.fDamage = PTMath.LerpUnclamped(p0.fDamage, p1.fDamage, lerp);
		this.fSpeed = PTMath.LerpUnclamped(p0.fSpeed, p1.fSpeed, lerp);
		this.fReloadTime = PTMath.LerpUnclamped(p0.fReloadTime, p1.fReloadTime, lerp);
		this.fCapacity = PTMath.LerpUnclamped(p0.fCapacity, p1.fCapacity, lerp);
		this.fBlock = PTMath.LerpUnclamped(p0.fBlock, p1.fBlock, lerp);
		this.fBlastRadius = PTMath.LerpUnclamped(p0.fBlastRadius, p1.fBlastRadius, lerp);
		this.fStatBudget = PTMath.LerpUnclamped(p0.fStatBudget, p1.fStatBudget, lerp);
	}

	public float fDamage;
	public float fSpeed;
	public float fReloadTime;
	public float fCapacity;
	public float fBlock;
	public float fBlastRadius;
	public float fStatBudget;
}
