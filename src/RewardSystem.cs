/*
 * Loads scaling tables and reward sets, keyed by ID, from the RewardSystem XML resource, then
 * creates RewardInstances from them by fixed index, by weighted pick, or for every definition of a
 * set. It also scales values through named tables and keeps a queue of pending rewards that are
 * applied only when OpenPendingReward is called. A parse failure or a missing root element leaves
 * both dictionaries empty.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;

public class RewardSystem
{
    private Dictionary<string, RewardScalingTable> m_scalingTables = new Dictionary<string, RewardScalingTable>();
    private Dictionary<string, RewardSet> m_rewardSets = new Dictionary<string, RewardSet>();
    private List<RewardInstance> m_pendingRewards = new List<RewardInstance>();


    public RewardSystem()
    {
        TextAsset textAsset = Resources.Load("RewardSystem") as TextAsset;       
        XmlDocument   xmlDoc    = new XmlDocument();
        // With no resolver, external entities and DTDs referenced by the document are not fetched.
        xmlDoc.XmlResolver = null;

        try
        {
            xmlDoc.Load( new System.IO.StringReader( textAsset.text ) );
        }
        catch( System.Exception )
        {
            // Not an XML document
            return;
        }

        XmlNode    rootNode = xmlDoc.SelectSingleNode("RewardSystem");
        if ( rootNode == null )
        {
            return;
        }

        XmlNodeList scalingTableList = rootNode.SelectNodes("RewardScalingTable");
        foreach( XmlNode scalingTableNode in scalingTableList)
        {
            XmlElement  scalingTableElt = scalingTableNode as XmlElement;
            String      id              = XmlUtil.GetString(scalingTableElt, "ID", string.Empty);

            // Dictionary.Add throws on a duplicate ID, and an element without an ID is stored
            // under the empty string.
            m_scalingTables.Add( id, new RewardScalingTable( scalingTableElt ) );
        }

        XmlNodeList rewardSetList = rootNode.SelectNodes("RewardSet");
        foreach( XmlNode setNode in rewardSetList)
        {
            XmlElement  setElt  = setNode as XmlElement;
            String      id      = XmlUtil.GetString(setElt, "ID", string.Empty);

            m_rewardSets.Add( id, new RewardSet( setElt ) );
        }
    }

    public RewardSet GetRewardSet( string id )
    {
        RewardSet   result = null;
        if ( m_rewardSets.TryGetValue( id, out result ) )
        {
            return result;
        }

        return null;
    }

    public Dictionary<string, RewardSet> GetAllRewardSets()
    {
        return m_rewardSets;
    }

    /// <summary>
    /// idx counts only the definitions that pass the source filter and is mapped back to the real
    /// index in the set; for example, source "A" with definitions [A, B, A] and idx 1 gives set
    /// index 2. Returns null when the set is unknown or idx is too large.
    /// </summary>
    public RewardInstance GetRewardInstance( string setId, string source, int scalingLevel, int seed, int idx )
    {
        RewardSet   rewardSet   = GetRewardSet( setId );
        RewardInstance    result      = null;
        if ( rewardSet != null )
        {
            List<RewardDef>  filteredDefs = new List<RewardDef>();
            int count = rewardSet.GetNumRewardDefs();
            for( int i = 0; i < count; ++i )
            {
                RewardDef   def         = rewardSet.GetRewardDef(i);
                if (source == null || source == string.Empty || def.GetSource() == source)
                {
                    filteredDefs.Add(def);
                }
            }

            if( idx < filteredDefs.Count )
            {
                for (int i = 0; i < count; ++i)
                {
                    if (rewardSet.GetRewardDef(i) == filteredDefs[idx]) 
                    {
                        result = new RewardInstance(setId, i, scalingLevel, seed);
                    }
                }
            }
        }

        return result;
    }


    /// <summary>
    /// The seed is always stored in the instance; usePTRandom also uses it to make the weighted
    /// pick itself repeatable.
    /// </summary>
    public RewardInstance GetRewardInstance( string setId, string source, int scalingLevel, int seed, bool usePTRandom = false )
    {
        RewardSet   rewardSet   = GetRewardSet( setId );

	    PTRandom ptRandom = null;

	    if ( usePTRandom )
	    {
		    ptRandom = new PTRandom( (uint) seed, false );
	    }

        int idx = rewardSet.GetWeightedRandomRewardDefIdx(source, false, ptRandom);
        RewardDef def = rewardSet.GetRewardDef(idx);

		// handle congifured subsets
		if ( def.GetSubset() != null && def.GetSubset() != string.Empty )
		{
			// A subset entry triggers a second pick from the named set without a source filter,
			// and the instance then records the subset's id and index.
			rewardSet = GetRewardSet( def.GetSubset() );
			idx = rewardSet.GetWeightedRandomRewardDefIdx(null, false, ptRandom);
			setId = def.GetSubset();
		}
		// handle reward defs with 0 weights left
		RewardDefCustomisation customDef = rewardSet.GetRewardDef( idx ) as RewardDefCustomisation;
		// A chosen customisation gets weight 0, so later picks from this shared in-memory set skip
		// it. When every definition in the set, of any kind, has weight 0 or less, the outer
		// definition is zeroed too, so a parent entry that points at an exhausted subset stops
		// being picked.
		if (customDef != null)
		{
			customDef.SetWeight( 0.0f );
			int customsWithZeroWeight = 0;
			foreach(RewardDef rewardDef in rewardSet.GetAllRewardDef() )
			{
				if( rewardDef.GetWeight() <= 0.0f )
				{
					customsWithZeroWeight++;
				}
			}
			
			if( customsWithZeroWeight >= rewardSet.GetNumRewardDefs() )
			{
				def.SetWeight(0.0f);
			}
		}
		
		// get the specific instance of the decided upon RewardDef
        RewardInstance result = new RewardInstance(setId, idx, scalingLevel, seed);

        return result;
    }

    // this version of GetRewardInstance is obsolete and only for backward compatibility. 
    // call the one with additional seed parameter.
    public RewardInstance GetRewardInstance(string setId, string source, int scalingLevel)
    {
        int seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        return GetRewardInstance(setId, source, scalingLevel, seed, false);
    }

	// the returned RewardInstance contains a randomly generated seed as opposed to a value used in GetRewardInstance - that value is used to populate some static data.
    public RewardInstance CreateRewardInstance(string setId, string source, int scalingLevel, bool allowReturningNull = false)
    {
        RewardSet rewardSet = GetRewardSet(setId);
        if (allowReturningNull && rewardSet == null)
        {
            return null;
        }
        int idx = rewardSet.GetWeightedRandomRewardDefIdx(source, allowReturningNull);
        // A pick that matches nothing returns -1, and the method then returns null instead of an
        // instance.
        if (idx < 0)
        {
            return null;
        }

        int seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        RewardInstance result = new RewardInstance(setId, idx, scalingLevel,seed);
        return result;
    }

    public List<RewardInstance> CreateAllRewardInstances(string setId, int seed)
    {
        List<RewardInstance> result = new List<RewardInstance>();

        RewardSet rewardSet = GameData.GetInstance().GetRewardSystem().GetRewardSet( setId );
        if( rewardSet != null )
        {
            for( int i = 0; i < rewardSet.GetNumRewardDefs(); ++i )
            {
                // Every instance gets the same seed and uses the player's current level as its
                // scaling level.
                result.Add( new RewardInstance( setId, i, GameData.GetInstance().GetPlayerData().GetCurrentLevel(), seed ) );
            }   
        }

        return result;
    }

    /// <summary>
    /// A null or empty table ID, or an ID with no table, returns the value unscaled.
    /// </summary>
    public int ScaleRewardValue(int unscaledValue, string scalingTableID, int scalingLevel)
    {
        int result = unscaledValue;

        if (scalingTableID != null && scalingTableID != string.Empty)
        {
            RewardScalingTable  scalingTable    = null;
            if (m_scalingTables.TryGetValue(scalingTableID, out scalingTable))
            {
                result = scalingTable.ScaleValue(unscaledValue, scalingLevel);
            }
        }

        return result;
    }

    /// <summary>
    /// RewardInstance does not override Equals, so Contains compares references and the same object
    /// is never queued twice.
    /// </summary>
    public void AddPendingReward( RewardInstance rwd )
    {
        if( m_pendingRewards.Contains( rwd ) == false)
        {
            m_pendingRewards.Add( rwd );
        }
    }
    public int GetNumPendingRewards()
    {
        return m_pendingRewards.Count;
    }
    public List<RewardInstance> GetPendingRewards()
    {
        // Returns the live list, so changes made by callers affect the queue itself.
        return m_pendingRewards;
    }
    /// <summary>
    /// Only queued instances are opened, and each is removed after Open, so opening the same
    /// instance a second time does nothing.
    /// </summary>
    public void OpenPendingReward(RewardInstance inst)
    {
        if( m_pendingRewards.Contains( inst ) == true)
        {
            inst.Open();
            m_pendingRewards.Remove(inst);
        }
    }
}
