/*
 * Per-grant data for a currency reward. It is filled from its definition with the inherited
 * generator and scaling level. Its art is chosen by currency type.
 */
using UnityEngine;

public class RewardInstanceDataCurrency : RewardInstanceData
{
	public int m_count;
	public ECurrencyType m_curType;
	public bool m_concealValue;

	public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
	{
		base.UpdateData(inst, seed, scalingLevel);
		RewardDefCurrency def = inst.GetRewardDef() as RewardDefCurrency;
		if (def != null)
		{
			def.PopulateInstanceData(this, m_rng, scalingLevel);
		}
	}

	public override Color GetKeyColor()
	{
		return UIIcons.GetInstance().GetCurrencyIconColour(m_curType);
	}

	public override Sprite GetSmallSprite()
	{
		return UIIcons.GetInstance().GetCurrencyIcon(m_curType);
	}

	public override Sprite GetBackingArt()
	{
		// Hard currency gets the gold backing and soft currency the ore backing. Any other type
		// returns null, leaving no backing.
		if (m_curType == ECurrencyType.Hard)
		{
			return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Gold);
		}
		else if (m_curType == ECurrencyType.Soft)
		{
			return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Ore);
		}
		return null;
	}
}
