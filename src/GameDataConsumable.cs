/*
 * Tracks one consumable item's stock and whether it is switched on for upcoming missions, with its
 * name and description given as text string IDs. The count and toggle are saved under a
 * "Consumable.<name>." key prefix, while the per-mission active flag is not saved. Revives are the
 * only type that toggles, switches itself on when bought and is spent by OnMissionStart.
 */
using System;
using UnityEngine;
using Prime31;

public class GameDataConsumable
{
    protected EConsumable m_consumable;
    protected EConsumableType m_type;
    protected int m_initialQty;
    protected String m_nameStringId;
    protected String m_descStringId;

    // dynamic data
    protected int m_count;
    protected bool m_toggledOn;
    /// <summary>
    /// Set for a mission by OnMissionStart and cleared by Disable; not saved.
    /// </summary>
    protected bool m_currentlyActive;
    protected String m_savePrefix;

    public GameDataConsumable(EConsumable consumable, EConsumableType type, int initialQty, String name, String desc)
    {
        m_consumable = consumable;
        m_type = type;
        m_initialQty = initialQty;
        m_nameStringId = name;
        m_descStringId = desc;
        m_count = 0;
        m_toggledOn = false;
        m_currentlyActive = false;
        m_savePrefix = String.Format("Consumable.{0}.", consumable.ToString());
    }

    public void Load(RenleRen kvs)
    {
        // A save without this key starts at the initial quantity, which is 1 for revives.
        m_count = kvs.GetInt(m_savePrefix + "count", m_initialQty);
        m_toggledOn = kvs.GetBool(m_savePrefix + "toggledOn", false);
    }

    public void Save(RenleRen kvs)
    {
        kvs.SetInt(m_savePrefix + "count", m_count);
        kvs.SetBool(m_savePrefix + "toggledOn", m_toggledOn);
    }

    public void IncrementCount(int count)
    {
        m_count += count;

        // for purchased things, switch them on.
        if (m_type == EConsumableType.Revive) // only revives auto - toggle at present, other stuff could be a pain in the behind
        {
            m_toggledOn = true;
        }
    }

    public void ToggleOnOff()
    {
        if (m_type == EConsumableType.Revive) // no point in toggling things other than revives
        {
            m_toggledOn = !m_toggledOn;
            // A revive with no stock cannot stay switched on, so toggling it at count 0 always
            // leaves it off.
            if (m_count <= 0)
            {
                m_toggledOn = false;
            }
        }
    }

    public void OnMissionStart()
    {
        // During a periodic challenge revives are neither spent nor reset, so m_currentlyActive
        // keeps its earlier value.
        if (m_type == EConsumableType.Revive && GameData.GetInstance().IsPeriodicChallengeActive() == false)
        {
            m_currentlyActive = false;

            // One unit is spent at mission start, so a revive with count 1 becomes active and
            // leaves 0 in stock.
            if (m_count > 0 && m_toggledOn)
            {
                m_currentlyActive = true;
                m_count--;
            }
        }
    }

    public void Disable()
    {
        m_currentlyActive = false;
    }

    public void Consume(int count)
    {
        // Clamped at 0, so consuming 3 of 2 leaves 0 and switches the item off.
        m_count = Mathf.Max(0, m_count - count);

        if (m_count == 0)
        {
            m_toggledOn = false;
        }
    }

    public bool IsToggledOn()
    {
        return m_toggledOn;
    }

    public bool IsCurrentlyActive()
    {
        return m_currentlyActive;
    }
    
    public String GetNameStringId()
    {
        return m_nameStringId;
    }

    public String GetDescStringId()
    {
        return m_descStringId;
    }

    public int GetCount()
    {
        return m_count;
    }
}
