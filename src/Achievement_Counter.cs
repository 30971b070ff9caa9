using UnityEngine;

/// <summary>
/// Counter achievement that unlocks when the count reaches the target. Progress is reported to
/// Google Play Games as increments.
/// </summary>
public class Achievement_Counter : Achievement
{
	private int m_iTarget;
	private int m_iCounter;

	public Achievement_Counter(string strGameID, string strName, string strDescription, string strUnlockText, int iValue, bool bVisible, int iTarget)
		: base(strGameID, strName, strDescription, strUnlockText, iValue, bVisible, 3.0f, null)
	{
		m_iTarget = iTarget;
	}

	public override bool IsIncremental { get { return true; } }

	public int Count { get { return m_iCounter; } }

	public override void Reset()
	{
		base.Reset();
		m_iCounter = 0;
	}

	/// <summary>
	/// The counter never passes the target; a change needs saving and reporting online.
	/// </summary>
	public void Increment(int iIncrement)
	{
		int iCounter = m_iCounter;
		m_iCounter = Mathf.Clamp(iCounter + iIncrement, 0, m_iTarget);
		if (m_iCounter != iCounter)
		{
			AchievementManager.GetInstance().FlagSynchronisationRequired();
			m_needsToSync = true;
			ReportIncrementalAchievementOnline(m_iCounter - iCounter);
		}

		if (!m_isUnlocked && m_iCounter >= m_iTarget)
		{
			m_isUnlocked = true;
		}
	}

	public override void Save(RenleRen kvs)
	{
		base.Save(kvs);
		kvs.SetInt(SaveLoadKey + ".count", m_iCounter);
	}

	public override void Load(RenleRen kvs)
	{
		base.Load(kvs);
		m_iCounter = kvs.GetInt(SaveLoadKey + ".count", 0);
	}

	public override float PercentComplete
	{
		get { return m_isUnlocked ? 100.0f : (100.0f * m_iCounter) / m_iTarget; }
	}
}
