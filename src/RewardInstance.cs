/*
 * Represents one rolled reward, identified by reward set id, index within that set, scaling level
 * and seed. Only these four values are saved. The definition and the instance data are looked up
 * again on construction or on Load, so the same saved values rebuild the same display data. Award
 * and Open pass the work to the definition and do nothing when the set or index no longer
 * resolves.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class RewardInstance
{
    private string m_rewardSetId;
    private int m_rewardIdx;
    private int m_scalingLevel;

    private RewardDef m_def;
    private RewardInstanceData m_instData;

    /// <summary>
    /// Stays Invalid until SetCrateType is called, and it is not saved, so a loaded instance starts
    /// as Invalid again.
    /// </summary>
    private ItemCrateType m_crateType = ItemCrateType.Invalid;

	// unique random seed to create this reward instance
	private int m_randomSeed;

	public int RandomSeed { get { return m_randomSeed; } }

    public RewardInstance(string setId, int idx, int scalingLevel, int randomSeed = 0)
    {
		m_def = null;
        m_rewardSetId = setId;
        m_rewardIdx = idx;
        m_scalingLevel = scalingLevel;
        m_randomSeed = randomSeed;

        // FindRewardDef must run before CreateInstanceData, because UpdateData reads the
        // definition back through GetRewardDef.
        FindRewardDef();

        if (m_def != null)
        {
            m_instData = m_def.CreateInstanceData();
            if (m_instData != null)
            {
                m_instData.UpdateData(this, m_randomSeed, m_scalingLevel);
            }
        }
    }

    /// <summary>
    /// This constructor fills every field through Load, so it behaves like a fresh instance
    /// followed by Load.
    /// </summary>
    public RewardInstance(RenleRen kvs, String prefix)
    {
        Load(kvs, prefix);
    }

    public void Award(ItemCrateType crateType)
    {
        if (m_def != null)
        {
            m_def.Award(this, crateType);
        }
    }
    
    public void Open()
    {
        if( m_def != null )
        {
            m_def.Open( this );
        }
    }

    private void FindRewardDef()
    {
        RewardSet rewardSet = GameData.GetInstance().GetRewardSystem().GetRewardSet(m_rewardSetId);

        m_def = null;
        if (rewardSet != null)
        {
            // RewardSet.GetRewardDef returns null for an index outside the set, which leaves m_def
            // null and makes Award and Open do nothing.
            m_def = rewardSet.GetRewardDef(m_rewardIdx);
        }
    }

    public virtual void Load(RenleRen kvs, String prefix)
    {
        m_rewardSetId = kvs.GetString(prefix + ".rewardSetId", String.Empty);
        m_rewardIdx = kvs.GetInt(prefix + ".rewardIdx", 0);
        // A missing scaling level loads as 1, while a missing seed loads as 0.
        m_scalingLevel = kvs.GetInt(prefix + ".scalingLevel", 1);
        m_randomSeed = kvs.GetInt(prefix + ".randomSeed", 0);

        FindRewardDef();

        if (m_def != null)
        {
            m_instData = m_def.CreateInstanceData();
            if (m_instData != null)
            {
                m_instData.UpdateData(this, m_randomSeed, m_scalingLevel);
            }
        }
    }

    /// <summary>
    /// Instance data and crate type are not written; instance data is rebuilt on Load and the crate
    /// type is lost.
    /// </summary>
    public virtual void Save(RenleRen kvs, String prefix)
    {
        kvs.SetString(prefix + ".rewardSetId", m_rewardSetId);
        kvs.SetInt(prefix + ".rewardIdx", m_rewardIdx);
        kvs.SetInt(prefix + ".scalingLevel", m_scalingLevel);
        kvs.SetInt(prefix + ".randomSeed", m_randomSeed);
    }

    public RewardInstanceData GetInstanceData()
    {
        return m_instData;
    }

    public RewardDef GetRewardDef()
    {
        return m_def;
    }

    public void SetCrateType(ItemCrateType crateType)
    {
        m_crateType = crateType;
    }

    public ItemCrateType GetCrateType()
    {
        return m_crateType;
    }

    /// <summary>
    /// Has an effect only when the instance data is currency data; for other reward kinds the call
    /// does nothing.
    /// </summary>
    public void OverrideCurrencyValue( int currency )
    {
        RewardInstanceDataCurrency currencyData = m_instData as RewardInstanceDataCurrency;
        if( currencyData != null)
        {
            currencyData.m_count = currency;
        }
    }

    public int GetRewardIndex()
    {
        return m_rewardIdx;
    }
}
