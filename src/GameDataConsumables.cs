/*
 * Owns the fixed set of five consumables, one per array slot indexed by the EConsumable value, and
 * passes save, load, mission-start and toggle calls on to each of them. The constructor creates
 * the entries, with one revive and no boosts as starting stock, and registers Load and Save with
 * GameData.
 */
using UnityEngine;
using Prime31;

public class GameDataConsumables
{
    /// <summary>
    /// The size matches the five entries the constructor fills, and the loops below visit every
    /// slot.
    /// </summary>
    private GameDataConsumable[] m_consumables = new GameDataConsumable[5];

    public GameDataConsumables()
    {
        m_consumables[(int)EConsumable.Revive] = new GameDataConsumable(
            EConsumable.Revive, EConsumableType.Revive, 1, 
            "STR_CONSUMABLE_NAME_REVIVE", "STR_CONSUMABLE_DESC_REVIVE");

        m_consumables[(int)EConsumable.BoostXP] = new GameDataConsumable(
            EConsumable.BoostXP, EConsumableType.MissionPassive,
            0, "STR_CONSUMABLE_NAME_BOOSTXP", "STR_CONSUMABLE_DESC_BOOSTXP"
            );

        m_consumables[(int)EConsumable.BoostLoot] = new GameDataConsumable(
            EConsumable.BoostLoot, EConsumableType.MissionPassive,
            0, "STR_CONSUMABLE_NAME_BOOSTLOOT", "STR_CONSUMABLE_DESC_BOOSTLOOT");

        m_consumables[(int)EConsumable.BoostCurrency] = new GameDataConsumable(
            EConsumable.BoostCurrency, EConsumableType.MissionPassive,
            0, "STR_CONSUMABLE_NAME_BOOSTCURRENCY", "STR_CONSUMABLE_DESC_BOOSTCURRENCY");

        m_consumables[(int)EConsumable.BoostKnight] = new GameDataConsumable(
            EConsumable.BoostKnight, EConsumableType.MissionPassive,
            0, "STR_CONSUMABLE_NAME_BOOSTKNIGHT", "STR_CONSUMABLE_DESC_BOOSTKNIGHT");

        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
    }

    public void Load(RenleRen kvs)
    {
        // Each consumable reads its own key prefix, so the order of loading does not matter.
        for (int i = 0; i < m_consumables.Length; i++)
        {
            m_consumables[i].Load(kvs);
        }
    }

    public void Save(RenleRen kvs)
    {
        for (int i = 0; i < m_consumables.Length; i++)
        {
            m_consumables[i].Save(kvs);
        }
    }

    public GameDataConsumable Get(EConsumable con)
    {
        return m_consumables[(int)con];
    }

    public void AddConsumables(EConsumable con, int count)
    {
        GameDataConsumable instance = Get(con);
        if (instance != null)
        {
            instance.IncrementCount(count);
        }
    }

    public bool IsCurrentlyActive(EConsumable con)
    {
        GameDataConsumable instance = Get(con);
        if (instance != null)
        {
            return instance.IsCurrentlyActive();
        }

        return false;
    }
    
    public void OnMissionStart()
    {
        for (int i = 0; i < m_consumables.Length; i++)
        {
            // Only revives react here; each revive that is switched on and in stock spends one
            // unit.
            m_consumables[i].OnMissionStart();
        }
    }

    public void DisableAllConsumables()
    {
        for (int i = 0; i < m_consumables.Length; i++)
        {
            m_consumables[i].Disable();
        }
    }

    public void ToggleOffAllConsumables()
    {
        // ToggleOnOff ignores types other than revives, so this method and ToggleOnAllConsumables
        // in effect only switch revives.
        for (int i = 0; i < m_consumables.Length; i++)
        {
            if (m_consumables[i].IsToggledOn())
                m_consumables[i].ToggleOnOff();
        }
    }

    public void ToggleOnAllConsumables()
    {
        for (int i = 0; i < m_consumables.Length; i++)
        {
            // ToggleOnOff switches a revive with count 0 back off, so it stays off.
            if (m_consumables[i].IsToggledOn() == false)
                m_consumables[i].ToggleOnOff();
        }
    }
}
