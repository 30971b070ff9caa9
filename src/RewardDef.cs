/*
 * Base for one reward entry read from XML. It holds the shared source, subset, weight and pool
 * size. Subclasses override CreateInstanceData to make matching per-grant data, Award to hand a
 * granted instance to the reward system and Open to apply it to the player. The base virtuals do
 * nothing and return null.
 */
using System.Xml;
using UnityEngine;

public class RewardDef
{
	protected float m_weight = 1.0f;
	protected string m_source = string.Empty;
	protected string m_subset = string.Empty;
	protected int m_poolSize = 1;

	/// <summary>
	/// Missing attributes fall back to a weight of 1, a pool size of 1 and empty source and subset.
	/// </summary>
	public RewardDef(XmlElement xml)
	{
		m_source = XmlUtil.GetString(xml, "Source", string.Empty);
		m_subset = XmlUtil.GetString(xml, "Subset", string.Empty);
		m_weight = XmlUtil.GetFloat(xml, "Weight", 1.0f);
		m_poolSize = XmlUtil.GetInt(xml, "PoolSize", 1);
	}

	public float GetWeight()
	{
		return m_weight;
	}

	public void SetWeight(float weight)
	{
		m_weight = weight;
	}

	public int GetPoolSize()
	{
		return m_poolSize;
	}

	public void SetPoolSize(int poolSize)
	{
		m_poolSize = poolSize;
	}

	public string GetSource()
	{
		return m_source;
	}

	public string GetSubset()
	{
		return m_subset;
	}

	public virtual void Award(RewardInstance inst, ItemCrateType crateType)
	{
	}
	public virtual void Open(RewardInstance inst)
	{
	}
	public virtual string GetID()
	{
		return null;
	}
	public virtual RewardInstanceData CreateInstanceData()
	{
		return null;
	}
	public virtual void Validate()
	{
	}
}
