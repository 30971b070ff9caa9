/*
 * Display data for an item reward, filled by RewardDefItem.PopulateInstanceData when UpdateData
 * runs. The fields are public so the definition can write them and Award can overwrite m_subType
 * after generation. The art accessors map quality to a crate icon and colour, and subtype to
 * wargear icons.
 */
using UnityEngine;

public class RewardInstanceDataItem : RewardInstanceData
{
    public int m_level;
    public string m_nameStringID;
    public int m_gearScore;
    public ItemQuality m_quality;
    public bool m_itemTypeKnown;
    public ItemSubType m_subType;
    public bool m_isPVPCrate;

    public RewardInstanceDataItem()
    {
    }

    public override void UpdateData(RewardInstance inst, int seed, int scalingLevel)
    {
        base.UpdateData(inst, seed, scalingLevel);
        // If the instance's definition is not an item definition, every field keeps its default
        // value.
        RewardDefItem rewardDef = inst.GetRewardDef() as RewardDefItem;
        if (rewardDef != null)
        {
            rewardDef.PopulateInstanceData(this, m_rng, scalingLevel);
        }
    }

    public override Color GetKeyColor()
    {
        return InventoryItem.GetQualityColor(m_quality);
    }

    public override Sprite GetSmallSprite()
    {
        return null;
    }
    public Sprite GetCrateSprite()
    {
        // The quality is cast straight to EUICrateIcon, so the values of these two enums must line
        // up.
        return UIIcons.GetInstance().GetCrateIcon((EUICrateIcon)m_quality);
    }
    public Sprite GetWeaponSprite_Main()
    {
        return UIIcons.GetInstance().GetWargearIconSmall(m_subType, false);
    }
    public Sprite GetWeaponSprite_Glow()
    {
        return UIIcons.GetInstance().GetWargearIconSmall(m_subType, true);
    }

    public override Sprite GetBackingArt()
    {
        return UIIcons.GetInstance().GetRewardBacking(ERewardBackings.Crate_Uncoloured);
    }
}
