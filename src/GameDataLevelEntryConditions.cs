using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// An item sub type and gear score that should be used to calculate whether entry conditions &
/// auto loadout have been met.
/// </summary>
public class ItemSlotCondition
{
    public ItemSubType m_subType;
    public ItemSlot m_slot;
    public int m_gearScore;

    public ItemSlotCondition(ItemSubType subtype, ItemSlot slot, int gearScore)
    {
        m_slot = slot;
        m_subType = subtype;
        m_gearScore = gearScore;
    }
};

/// <summary>
/// A class that holds a level's entry conditions, used to force the player into a particular
/// difficulty through gating. This counts only the player's base Gear Score, excluding special effects,
/// mods & paint.
/// </summary>
public class GameDataLevelEntryConditions
{
    /// <summary>
    /// The total gear score required to enter the level.
    /// </summary>
    public int m_requiredGearScore;

    /// <summary>
    /// Possible combinations of item sub type & gear score required for this level, which are used both to check
    /// whether entry conditions have been met, and to calculate the player's Auto Loadout.
    /// </summary>
    public List<ItemSlotCondition> m_slotConditions;

    /// <summary>
    /// With a null condition list and a zero total, no gear requirement applies. The getters below
    /// treat the null list as empty.
    /// </summary>
    public GameDataLevelEntryConditions()
    {
        m_requiredGearScore = 0;
        m_slotConditions = null;
    }

    /// <summary>
    /// Constructs Entry Conditions based on the XML node.
    /// </summary>
    /// <param name="conditions">If supplied, an XML node containing the information necessary to generate entry conditions,
    /// otherwise no requirements are generated.</param>
    public GameDataLevelEntryConditions(XmlElement conditions)
    {
        m_requiredGearScore = 0;
        if (conditions != null)
        {
            m_requiredGearScore = XmlUtil.GetInt(conditions, "ArmourTotal", 0);

            // Keep track of whether weapons have been specified.
            bool weaponSpecified = false;

            // Keeps track of how much of the required gear score has been accounted for by given slot conditions.
            float slotScoreTotal = 0f;

            // Keep track of the lowest gear score required per slot.
            List<ItemSlotCondition> highestScoreForSlot = new List<ItemSlotCondition>();

            // Load sub type conditions.
            for (int nextSubType = 0; nextSubType < (int)ItemSubType.Count; nextSubType++)
            {
                // Each sub type is read from a key named exactly as its enum member, so renaming
                // an ItemSubType member changes which key is read.
                string xmlKey = ((ItemSubType)nextSubType).ToString();
                int minGearScore = XmlUtil.GetInt(conditions, xmlKey, 0);

                // Only create slot conditions where the gear score > 0
                if (minGearScore > 0)
                {
                    if (m_slotConditions == null)
                    {
                        m_slotConditions = new List<ItemSlotCondition>();
                    }

                    WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef((ItemSubType)nextSubType);
                    ItemSlot slot = itemDef.slot;

                    // The flag is set by any non-weapon slot condition. Once it is set, the fill
                    // step below is skipped and the required total becomes the slot total.
                    if (!InventoryItem.SlotIsWeapon(slot))
                    {
                        weaponSpecified = true;
                    }

                    ItemSlotCondition slotCondition = new ItemSlotCondition((ItemSubType)nextSubType, slot, minGearScore); ;

                    m_slotConditions.Add(slotCondition);

                    // Is this the lowest gear score for this slot?
                    ItemSlotCondition oldScoreForSlot = highestScoreForSlot.Find(x => x.m_slot == slot);
                    // Only the lowest score seen for each slot is kept, whatever the list's name
                    // says. The sum below is then the least gear score that meets one condition in
                    // every listed slot.
                    if (oldScoreForSlot == null)
                    {
                        highestScoreForSlot.Add(slotCondition);
                    }
                    else if (slotCondition.m_gearScore < oldScoreForSlot.m_gearScore)
                    {
                        highestScoreForSlot.Remove(oldScoreForSlot);
                        highestScoreForSlot.Add(slotCondition);
                    }
                }
            }

            // Check how much of the required total is accounted for.
            for (int nextSlotScore = 0; nextSlotScore < highestScoreForSlot.Count; nextSlotScore++)
            {
                slotScoreTotal += highestScoreForSlot[nextSlotScore].m_gearScore;
            }
            

            // Cannot use slot entry conditions if weapons are not specified, or the slots do not add up
            // to the given required gear score.
            if (!weaponSpecified && m_requiredGearScore > slotScoreTotal)
            {
                if (m_slotConditions == null)
                {
                    m_slotConditions = new List<ItemSlotCondition>();
                }

                // Fill the required slots according to their weighting, giving a bit to each.
                int slotCountDown = 6;
                // Spreads the shortfall over the first six non-weapon sub types in enum order.
                // Each one takes the rounded remainder divided by the slots still to fill, so the
                // last share absorbs the rounding. For example, 100 short gives 17, 17, 17, 16,
                // 17, 16. With fewer than six such sub types the loop ends early and part of the
                // shortfall stays unassigned.
                for (int nextSubType = 0; nextSubType < (int)ItemSubType.Count; nextSubType++)
                {
                    WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef((ItemSubType)nextSubType);
                    ItemSlot slot = itemDef.slot;

                    // All weapons are accounted for, so only generate entries for armour pieces.
                    if (!InventoryItem.SlotIsWeapon(slot))
                    {
                        float leftToAccountFor = m_requiredGearScore - slotScoreTotal;
                        int slotScoreAmt = (int)(0.5f + (leftToAccountFor / slotCountDown));

                        m_slotConditions.Add(new ItemSlotCondition((ItemSubType)nextSubType, slot, slotScoreAmt));
                        slotScoreTotal += slotScoreAmt;
                        slotCountDown--;

                        // If we have filled all item slots, stop.
                        if (slotCountDown == 0)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                // Otherwise the required total is replaced by the sum of the per-slot minimums,
                // which can raise or lower the XML ArmourTotal.
                m_requiredGearScore = (int)slotScoreTotal;
            }
        }
    }

    /// <summary>
    /// Gets the minimum total gear score required for this level.
    /// </summary>
    public int GetRequiredGearScore()
    {
        return m_requiredGearScore;
    }

    /// <summary>
    /// Gets a list of the item conditions for a particular slot.
    /// </summary>
    public List<ItemSlotCondition> GetSlotConditions(ItemSlot slot)
    {
        List<ItemSlotCondition> slotConditions = new List<ItemSlotCondition>();
        if (m_slotConditions != null)
        {
            for (int i = 0; i < m_slotConditions.Count; i++)
            {
                if (m_slotConditions[i].m_slot == slot)
                {
                    slotConditions.Add(m_slotConditions[i]);
                }
            }
        }
        return slotConditions;
    }

    /// <summary>
    /// Gets the item sub type that has the lowest gear score for a slot.
    /// </summary>
    public ItemSlotCondition GetLowestSlotCondition(ItemSlot slot)
    {
        ItemSlotCondition condition = null;
        int lowestGearScore = Int32.MaxValue;

        List<ItemSlotCondition> conditions = GetSlotConditions(slot);
        for (int i = 0; i < conditions.Count; i++)
        {
            // Strict less-than keeps the first condition on ties. Returns null when the slot has
            // no conditions.
            if (conditions[i].m_gearScore < lowestGearScore)
            {
                lowestGearScore = conditions[i].m_gearScore;
                condition = conditions[i];
            }
        }

        return condition;
    }

    /// <summary>
    /// Gets the condition for a given sub type, if one exists.
    /// </summary>
    public ItemSlotCondition GetSubTypeCondition(ItemSubType subType)
    {
        if (m_slotConditions != null)
        {
            for (int i = 0; i < m_slotConditions.Count; i++)
            {
                if (m_slotConditions[i].m_subType == subType)
                {
                    // Returns the first match in list order.
                    return m_slotConditions[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the item sub type with the lowest gear score that's required for the given slot.
    /// </summary>
    public ItemSubType GetSubTypeForAutoLoadout(ItemSlot slot, ItemSubType defaultSubType)
    {
        ItemSubType autoLoadoutSubType = defaultSubType;
        List<ItemSlotCondition> conditions = GetSlotConditions(slot);
        // This sentinel is above any int gear score, so the first condition always replaces the
        // default. The default is returned only when the slot has no conditions, and ties keep the
        // earlier entry.
        float leastScoreRequired = 100000000000;
        for (int i = 0; i < conditions.Count; i++)
        {
            if (conditions[i].m_gearScore < leastScoreRequired)
            {
                autoLoadoutSubType = conditions[i].m_subType;
                leastScoreRequired = conditions[i].m_gearScore;
            }
        }
        return autoLoadoutSubType;
    }

}
