using System;
using System.Collections.Generic;

/// <summary>
/// Class that can start monitoring certain enemy types and spawn other types of enemies
/// </summary>
public class ProceduralMapEnemyManager
{
    /// <summary>
    /// A known type reporting zero or less is removed. A first report is stored as given, even if
    /// it is zero.
    /// </summary>
    private Dictionary<Type, int> m_typeCountDict = new Dictionary<Type, int>();
    private List<MonitoredEnemyTypeData> m_monitoredTypeList = new List<MonitoredEnemyTypeData>();
    /// <summary>
    /// Monitored entries whose countdown is running, mapped to the seconds left before
    /// OnEnemyUnderMinCount fires.
    /// </summary>
    private Dictionary<MonitoredEnemyTypeData, float> m_typeListToDespawn = new Dictionary<MonitoredEnemyTypeData, float>();


    public ProceduralMapEnemyManager()
    { }

    public void Init()
    {
        Reset();
        AddMonitoredEnemyTypes();
    }

    public void Reset()
    {
        m_typeCountDict.Clear();
        m_monitoredTypeList.Clear();
        m_typeListToDespawn.Clear();
    }

    public void Update(float fTimeStep)
    {
        if(m_typeListToDespawn.Count > 0)
        {
            //make sure over time the lists that need to despawnt have been dmeolished as promised
            List<MonitoredEnemyTypeData> typeToDespawnKeyList = new List<MonitoredEnemyTypeData>(m_typeListToDespawn.Keys);
            foreach(var key in  typeToDespawnKeyList)
            {
                float fDelay = m_typeListToDespawn[key];
                fDelay -= fTimeStep;
                m_typeListToDespawn[key] = fDelay;

                // The callback fires once per countdown. The entry is then removed, so it fires
                // again only if CheckMonitoredTypes adds it back.
                if (m_typeListToDespawn[key] <= 0 )
                {
                    if (key.OnEnemyUnderMinCount != null)
                    {
                        key.OnEnemyUnderMinCount();
                    }

                    m_typeListToDespawn.Remove(key);
                }
            }
        }
    }

    public void UpdateObjectTypeCount(Type type, int count)
    {
        if(m_typeCountDict.ContainsKey(type))
        {
            if(count > 0)
            {
                m_typeCountDict[type] = count;
            }
            else
            {
                m_typeCountDict.Remove(type);
            }
        }
        else//dict does not contain it
        {
            m_typeCountDict.Add(type,count);
        }
        // Every count update re-checks the monitored types, even when the count did not change.
        CheckMonitoredTypes();
    }


    public void CheckMonitoredTypes()
    {
        // The threshold is compared against the number of active waypoint NPCs, not against the
        // count of the type just updated.
        var npcList = AttackableObjectManager.GetActiveObjectsByType(typeof(AttackableWaypointNPC), true);
        int iNpcCount= npcList.Count;

        
        //a quick hack to prevent killing patrol ships on the first frame when we don't have respawn gates set up
        if(  iNpcCount == 0)
        {
            return;
        } 

        foreach (var item in m_monitoredTypeList)
        {
            //check the current count of the items that need to despawn and start counting down to despawn time
            if (item.minCount >= iNpcCount)
            {
                if (!m_typeListToDespawn.ContainsKey(item))
                {
                    m_typeListToDespawn.Add(item, item.delegateDelay);
                }
                else
                {
                    m_typeListToDespawn[item] = item.delegateDelay;//reset the time if lower then specified
                }
            }
            else//check if count is not under anymore if yes remove whe list which has to despawn after timer
            {
                // A count back above minCount cancels the pending callback without firing it.
                if (m_typeListToDespawn.ContainsKey(item))
                {
                    m_typeListToDespawn.Remove(item);
                }
            }
        }
    }

    public void AddMonitoredEnemyType(MonitoredEnemyTypeData data)
    {
        if(!m_monitoredTypeList.Contains(data))
        {
            m_monitoredTypeList.Add(data);
        }
    }

    private void AddMonitoredEnemyTypes()
    {
    

    }

    private void OnSmallAmountSmallHumanoidLeft()
    {
        //make them slow down and despawn after 10
        List<AttackableObject> AttackableObjectList = AttackableObjectManager.GetActiveObjectsByType(typeof(AttackableSmallHumanoid), true);
        foreach (var item in AttackableObjectList)
        {
            var npc = item as AttackableSmallHumanoid;

            npc.ProcessCommand(new WaypointCommand(EWPCommand.SetMovementSpeed, 1.0f));
            npc.DespawnAfterDelay(3);
        }
    }

}
