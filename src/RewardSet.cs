/*
 * Parses the child elements of a reward set into RewardDef subclasses by element name, skips names
 * it does not know, and keeps them in document order so the indices stored in RewardInstance point
 * to the same definitions. GetWeightedRandomRewardDefIdx picks an index with probability
 * proportional to weight among the definitions that match a source filter.
 */
using System.Collections.Generic;
using System.Xml;

public class RewardSet
{
    protected List<RewardDef>   m_rewardDefs = new List<RewardDef>();

    public RewardSet(XmlElement elt)
    {
        // Read list of rewards
        XmlNode rewardListNode = elt;
        // ChildNodes also yields comment and text nodes; their local names match no reward type,
        // so they are skipped.
        foreach(XmlNode rewardNode in rewardListNode.ChildNodes)
        {
            RewardDef rewardDef = null;

            string typeName = rewardNode.LocalName;
            if( typeName.Equals("Item") )
            {
                rewardDef = new RewardDefItem(rewardNode as XmlElement);
            }
            if( typeName.Equals("Currency") )
            {
                rewardDef = new RewardDefCurrency(rewardNode as XmlElement);
            }
            if( typeName.Equals("Consumable") )
            {
                rewardDef = new RewardDefConsumable(rewardNode as XmlElement);
            }
            if( typeName.Equals("Customisation") )
            {
                rewardDef = new RewardDefCustomisation(rewardNode as XmlElement);
            }
            if( typeName.Equals("VIPToken") )
            {
                rewardDef = new RewardDefVIPToken(rewardNode as XmlElement);
            }
            if (typeName.Equals("CollectableToken"))
            {
                rewardDef = new RewardDefCollectableToken(rewardNode as XmlElement);
            }

            if( rewardDef != null )
            {
                m_rewardDefs.Add( rewardDef );
            }
        }
    }

    /// <summary>
    /// Returns null for an index out of range, including the -1 that a failed weighted pick
    /// returns.
    /// </summary>
    public RewardDef GetRewardDef( int idx )
    {
        if( idx < 0 || idx >= m_rewardDefs.Count )
        {
            return null;
        }

        return m_rewardDefs[idx];
    }

    public List<RewardDef> GetAllRewardDef()
    {
        return m_rewardDefs;
    }

    /// <summary>
    /// A null or empty source matches every definition. Passing ptRandom makes the pick repeatable
    /// from that seed, and without it the global Unity random is used.
    /// </summary>
    public int GetWeightedRandomRewardDefIdx(string source, bool noAssertIfNoneFound = false, PTRandom ptRandom = null)
    {
        float   totalWeight = 0;
        for( int i = 0; i < m_rewardDefs.Count; ++i)
        {
            if( source == null || source == string.Empty || source == m_rewardDefs[i].GetSource() )
            {
                totalWeight += m_rewardDefs[i].GetWeight();
            }
        }

        float   curWeight   = 0.0f;
        float   pickWeight  = 0.0f;
		if (ptRandom == null)
		{
        	pickWeight = UnityEngine.Random.Range( 0.0f, totalWeight );
		}
		else
		{
		pickWeight = ptRandom.Range( 0.0f, totalWeight );
		}
        // Ranges are laid out in list order with inclusive bounds; for example, weights 2, 0 and 3
        // give a total of 5, and a pick of 3.7 falls in [2, 5] and returns index 2.
        for( int i = 0; i < m_rewardDefs.Count; ++i)
        {
            if( source == null || source == string.Empty || source == m_rewardDefs[i].GetSource() )
            {
                float   rangeMin    = curWeight;
                curWeight += m_rewardDefs[i].GetWeight();

                if( pickWeight >= rangeMin && pickWeight <= curWeight )
                {
                    return i;
                }
            }
        }

        // We shouldn't really get here unless we have a weight of 0 which is allowed to help us make
        // a valid reward set
        return -1;
    }

    public int GetNumRewardDefs()
    {
        return m_rewardDefs.Count;
    }
}
