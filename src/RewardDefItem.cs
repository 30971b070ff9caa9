/// <summary>
/// Turns one XML reward element into an item reward of one of four kinds, then fills display data
/// for each instance and builds the real inventory item when it is awarded. The constructor picks
/// the kind in order of precedence: a NamedItem id, then a Template id, then a Slot, and random
/// when none is given. PopulateInstanceData is called through RewardInstanceDataItem.UpdateData and
/// writes name, level, quality and gear score into that object. Award rebuilds a seeded PTRandom
/// from the instance, generates the item with GenerateItemFromRewardInst, marks it as a crate and
/// adds it to the inventory.
/// </summary>
public class RewardDefItem : RewardDef
{
    /// <summary>
    /// Records which constructor path was taken, and PopulateInstanceData chooses the displayed
    /// name from it.
    /// </summary>
    private enum EType
    {
        GeneratedRandom,
        GeneratedArmorBySlot,
        GeneratedWeaponByTemplate,
        NamedItem
    }

    private EType m_type;
    private int m_level;
    private ItemQuality m_quality;
    private ItemSlot m_slot;
    /// <summary>
    /// Holds either the named item id or the weapon template id, depending on m_type, and stays
    /// empty for the slot and random kinds.
    /// </summary>
    private string m_id;
    private ItemSubType m_subtype;
    private bool m_isPVPCrate;


    public RewardDefItem(System.Xml.XmlElement xml) : base(xml)
    {
        m_id = XmlUtil.GetString(xml, "NamedItem", string.Empty);
        m_subtype = XmlUtil.GetEnum<ItemSubType>(xml, "SubType", ItemSubType.None);
        m_isPVPCrate = XmlUtil.GetBool(xml, "PVPCrate", false);
        // A named item takes precedence over Template and Slot, and its slot comes from the named
        // item template rather than from the XML.
        if (m_id != string.Empty)
        {
            m_type = EType.NamedItem;
            m_quality = (ItemQuality)XmlUtil.GetInt(xml, "Quality", 5);
            m_level = XmlUtil.GetInt(xml, "Level", 0);
            m_slot = GameData.GetInstance().GetItemGenerator().GetNamedItemTemplate(m_id).m_slot;
            return;
        }

        m_quality = (ItemQuality)XmlUtil.GetInt(xml, "Quality", 5);
        m_level = XmlUtil.GetInt(xml, "Level", 0);
        m_id = XmlUtil.GetString(xml, "Template", string.Empty);
        if (m_id != string.Empty)
        {
            m_type = EType.GeneratedWeaponByTemplate;
            WeaponItemGeneratorTemplate template = GameData.GetInstance().GetItemGenerator().GetWeaponTemplate(m_id);
            // If no template matches the id, the subtype read from XML is kept and m_slot keeps
            // its field default.
            if (template != null)
            {
                m_subtype = template.subType;
                m_slot = template.eSlot;
            }
            return;
        }

        m_slot = XmlUtil.GetEnum<ItemSlot>(xml, "Slot", ItemSlot.None);
        // With no slot given, the item is fully random and its type is hidden until it is
        // generated.
        if (m_slot == ItemSlot.None)
        {
            m_type = EType.GeneratedRandom;
            return;
        }

        // The lookup resolves the item by slot and by the XML subtype, and the definition's
        // subtype then replaces the XML value.
        WargearItemDef itemDef = WargearDatabase.GetInstance().FindItemDef(m_slot, m_subtype);
        m_subtype = itemDef.subType;
        m_type = EType.GeneratedArmorBySlot;
    }


    public override RewardInstanceData CreateInstanceData()
    {
        return new RewardInstanceDataItem();
    }

    public void PopulateInstanceData(RewardInstanceDataItem instData, PTRandom rng, int scalingLevel)
    {
        // A positive fixed level wins over scaling; for example, m_level 0 with scalingLevel 12
        // gives 12, while m_level 20 gives 20 whatever the scaling level.
        instData.m_level = (m_level > 0 ? m_level : scalingLevel);
        instData.m_quality = m_quality;
        if (m_type == EType.GeneratedArmorBySlot)
        {
            instData.m_nameStringID = InventoryItem.GetSlotNameStringID(m_slot);
            instData.m_itemTypeKnown = true;
        }
        else if (m_type == EType.GeneratedWeaponByTemplate)
        {
            // Shields made from a template are named by their slot, and every other template
            // weapon is named by its subtype.
            if (m_slot == ItemSlot.Shield)
            {
                instData.m_nameStringID = InventoryItem.GetSlotNameStringID(m_slot);
            }
            else
            {
                instData.m_nameStringID = InventoryItem.GetNameForWeaponSubtypeStringID(m_subtype);
            }

            instData.m_itemTypeKnown = true;
        }
        else if (m_type == EType.NamedItem)
        {
            instData.m_nameStringID = GameData.GetInstance().GetItemGenerator().GetNamedItemTemplate(m_id).m_name;
            instData.m_itemTypeKnown = true;
        }
        else
        {
            // Random rewards show a generic name and flag the type as unknown.
            instData.m_nameStringID = "STR_WARGEAR_ITEM_GENERIC";
            instData.m_itemTypeKnown = false;
        }

        instData.m_subType = m_subtype;
        instData.m_isPVPCrate = m_isPVPCrate;
        // Gear score is derived from the already resolved level, so scaled and fixed levels both
        // feed into it.
        instData.m_gearScore = InventoryItem.CalcGearScore(instData.m_level, instData.m_quality);
    }

    public override void Award(RewardInstance inst, ItemCrateType crateType)
    {
        RewardInstanceDataItem itemInst = inst.GetInstanceData() as RewardInstanceDataItem;
        if (itemInst != null)
        {
            // The RNG is rebuilt from the instance's saved seed; only the named item path of
            // GenerateItemFromRewardInst uses it.
            PTRandom rng = new PTRandom((uint)inst.RandomSeed, false);
            InventoryItem item = GenerateItemFromRewardInst(itemInst, rng);
            item.SetAsCrate(crateType, itemInst.m_isPVPCrate);
            // The subtype of the generated item is copied back, so later display of this instance
            // matches what was actually granted.
            itemInst.m_subType = item.GetSubType();
            GameData.GetInstance().GetInventory().AddItem(item);
        }
    }

    public InventoryItem GenerateItemFromRewardInst(RewardInstanceDataItem rewardInst, PTRandom seededRNG)
    {
        InventoryItem item = null;

        // The branch tests m_slot first, so any kind whose slot is ItemSlot.None takes the loot
        // drop path; otherwise named items use the item generator, and slot and template kinds
        // build a plain item.
        if (m_slot == ItemSlot.None)
        {
            LootDrops lootDrops = LootDrops.GetInstance();
            // Weights are recalculated for this quality before the pick, so the droppable chosen
            // depends on m_quality.
            lootDrops.RecalcWeights(true, m_quality);
            LootDroppable droppable = lootDrops.PickWeightedRandomDroppable();
            item = lootDrops.GenerateItemCrate(droppable, rewardInst.m_level, m_quality, rewardInst.m_isPVPCrate);
        }
        else if (m_type == EType.NamedItem)
        {
            item = GameData.GetInstance().GetItemGenerator().GenerateNamedItem(m_id, rewardInst.m_level, m_quality, true, seededRNG);
            item.SetAlreadyGenerated(true);
        }
        else
        {
            item = new InventoryItem(m_slot, m_quality, rewardInst.m_level);
            item.SetSubType(m_subtype);
        }

        return item;
    }

    public ItemSubType GetItemSubType()
    {
        return m_subtype;
    }

    public ItemQuality GetQuality()
    {
        return m_quality;
    }

    public override string GetID()
    {
        return m_id;
    }

    /// <summary>
    /// Only later calls see the new quality: instance data already populated keeps its old
    /// m_quality, but GenerateItemFromRewardInst reads m_quality directly.
    /// </summary>
    public void SetQuality(ItemQuality itemQuality)
    {
        m_quality = itemQuality;
    }
}
