/*
 * Holds a list of interventions read from XML, links deferred completion conditions after load,
 * answers lookups by index, save ID or action data, and saves each entry's Done flag. PostLoad
 * walks the list in order. When an entry's completion conditions defer to a neighbour, it finds
 * the nearest entry above or below that has its own conditions and registers the deferring entry
 * as that entry's completion dependent. Each constructed instance registers its Load and Save with
 * GameData. These store one bit per entry, keyed by SaveID, plus the shared MiscSavedFlags.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class InterventionData : PTXmlResource, PTUIIInterventionData
{
    /// <summary>
    /// Order matters, because AsAbove and AsBelow are resolved by position in this list.
    /// </summary>
    public List<Intervention> InterventionList;
    public List<StoryScene> StorySceneList;
    public List<InterventionPopup> PopupList;

    public override void PostLoad()
    {
        base.PostLoad();

        for (int i = 0; i < InterventionList.Count; ++i)
        {
            Intervention current = InterventionList[i];
            bool isFirst = (i == 0);
            bool isLast = (i == (InterventionList.Count - 1));

            // AsAbove takes precedence over AsBelow. The first entry cannot look up and the last
            // cannot look down, so those cases are skipped.
            if (current.TriggerConditions.AsAbove)
            {
                if (!isFirst)
                {
                    FindConditionsAboveOrBelow(i, true, -1);
                }
            }
            else if (current.TriggerConditions.AsBelow)
            {
                if (!isLast)
                {
                    FindConditionsAboveOrBelow(i, true, 1);
                }
            }

            if (current.CompletionConditions.AsAbove)
            {
                if (!isFirst)
                {
                    FindConditionsAboveOrBelow(i, false, -1);
                }
            }
            else if (current.CompletionConditions.AsBelow)
            {
                if (!isLast)
                {
                    FindConditionsAboveOrBelow(i, false, 1);
                }
            }
        }
    }

    void FindConditionsAboveOrBelow(int startPos, bool lookAtTriggers, int dir)
    {
        Intervention startingOne = InterventionList[startPos];
        Intervention foundOne = null;
        int indexLimit = InterventionList.Count;
        // Entries that also carry AsAbove or AsBelow are passed over, so a run of deferring
        // entries resolves to the nearest one with neither flag. For example, if entries 2 and 1
        // are AsAbove and entry 0 has neither, a search from 2 skips 1 and stops at 0. Reaching
        // either end of the list finds nothing.
        for (int current = startPos + dir; current >= 0 && current < indexLimit; current += dir)
        {
            Intervention currentOne = InterventionList[current];
            ConditionsData data = (lookAtTriggers) ? currentOne.TriggerConditions : currentOne.CompletionConditions;
            if (!data.AsAbove && !data.AsBelow)
            {
                foundOne = currentOne;
                break;
            }
        }

        if (foundOne != null)
        {
            // For completion conditions, the starting entry is registered on the found entry.
            if (!lookAtTriggers)
            {
                foundOne.RegisterAsCompletionDependent(startingOne);
            }
        }
    }

    [XmlAttribute("Type")]
    public string Type
    {
        get { return "InterventionData"; }
        // The empty setter makes this a read/write property, so XmlSerializer writes the
        // attribute; any value read back is discarded.
        set { /* do nothing */ }
    }

    // PTUIIInterventionData interface

    public int GetInterventionCount()
    {
        return InterventionList.Count;
    }

    public PTUIIIntervention GetIntervention(int index)
    {
        return InterventionList[index];
    }

    public PTUIIIntervention GetInterventionBySaveID(int saveID)
    {
        // Returns the first match, or null when no entry has that SaveID.
        return InterventionList.Find(i => i.SaveID == saveID);
    }

    public PTUIIIntervention GetIntervention(string data)
    {
        return InterventionList.Find(x => x.ActionData == data);
    }

    public void Reset()
    {
        // Clears only the per-entry Done flags; ExtraSavedFlags keeps its values.
        for (int i = 0; i < InterventionList.Count; ++i)
        {
            InterventionList[i].Done = false;
        }
    }

    // Saving and Loading

    public void Load(RenleRen kvs)
    {
        // Read Flags
        for (int i = 0; i < InterventionList.Count; ++i)
        {
            InterventionList[i].Done = kvs.GetBitFlag("Intervention.Flags", InterventionList[i].SaveID);
        }

        ExtraSavedFlags.Load(kvs);
    }

    public void Save(RenleRen kvs)
    {
        // Write Flags
        for (int i = 0; i < InterventionList.Count; ++i)
        {
            // All entries share one flag set with one bit per SaveID, so entries with the same
            // SaveID overwrite each other's bit.
            kvs.SetBitFlag("Intervention.Flags", InterventionList[i].SaveID, InterventionList[i].Done);
        }

        ExtraSavedFlags.Save(kvs);
    }

    // MiscSavedFlags

    public class MiscSavedFlags
    {
        const string Prefix = "Intervention.Extra.";

        #region Variables

        public bool NewCarapaceWeaponCalloutSeen = false;       
        const string WargearCalloutSaveID = "WGCarapCall";

        #endregion Variables

        #region Methods

        public MiscSavedFlags() 
        { 
            // empty
        }

        public void Load(RenleRen kvs)
        {
            NewCarapaceWeaponCalloutSeen = kvs.GetBool(Prefix + WargearCalloutSaveID, false);
        }

        public void Save(RenleRen kvs)
        {
            kvs.SetBool(Prefix + WargearCalloutSaveID, NewCarapaceWeaponCalloutSeen);
        }

        #endregion Methods
    }
    /// <summary>
    /// Static, so every InterventionData instance loads and saves this same object.
    /// </summary>
    public static MiscSavedFlags ExtraSavedFlags = new MiscSavedFlags();

    // Constructor
    public InterventionData()
    {
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
    }
}
