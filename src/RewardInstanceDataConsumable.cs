/*
 * Per-grant data for a consumable reward. It is filled from its definition using the inherited
 * random generator, and picks an icon, a colour and the shared blessings backing.
 */
using UnityEngine;

public class RewardInstanceDataConsumable : RewardInstanceData
{
	public int m_count;
	public EConsumable m_consumable;

	public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
	{
		base.UpdateData(inst, seed, scalingLevel);
		RewardDefConsumable def = inst.GetRewardDef() as RewardDefConsumable;
		if (def != null)
		{
			// Passes m_rng after the base update, so the roll and any Random pick are drawn from
			// that generator.
			def.PopulateInstanceData(this, m_rng, scalingLevel);
		}
	}

	public override Color GetKeyColor()
	{
		return UIIcons.GetInstance().GetConsumableIconColour(m_consumable);
	}

	public override Sprite GetSmallSprite()
	{
		return UIIcons.GetInstance().GetConsumableIcon(m_consumable);
	}

	public override Sprite GetBackingArt()
	{
		return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Blessings);
	}
}
