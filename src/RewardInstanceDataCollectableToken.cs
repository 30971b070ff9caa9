/*
 * Per-grant data for a collectable token reward. It copies the type and count from its definition
 * and maps the type to icons.
 */
using UnityEngine;

public class RewardInstanceDataCollectableToken : RewardInstanceData
{
	public int m_count;
	public PTCollectablesManager.KnownTokenTypes m_tokenType;

	public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
	{
		base.UpdateData(inst, seed, scalingLevel);
		RewardDefCollectableToken def = inst.GetRewardDef() as RewardDefCollectableToken;
		if (def != null)
		{
			def.PopulateInstanceData(this);
		}
	}

	public override Color GetKeyColor()
	{
		return Color.white;
	}

	public override Sprite GetSmallSprite()
	{
		// The token type's integer value is the icon index, so the icon tables must follow the
		// enum's order.
		return UIIcons.GetInstance().GetCollectableTokenIcon((int)m_tokenType);
	}

	public override Sprite GetBackingArt()
	{
		return UIIcons.GetInstance().GetCollectableTokenBackground((int)m_tokenType);
	}
}
