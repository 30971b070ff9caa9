/*
 * Tracks a float counter toward a target that may be positive or negative, and unlocks the
 * achievement once the counter reaches it. Increment clamps the counter at the target, flags a
 * sync only when the value changes, and then rechecks for unlock. Save and Load store the counter
 * alongside the base data.
 */
using UnityEngine;

public class Achievement_Float : Achievement
{
	private float m_fTarget;
	private float m_fCounter;
	
	public Achievement_Float(string strGameID, string strName, string strDescription, string strUnlockText, int iValue, bool bVisible, float fTarget, float fCounter=0.0f)
		: base(strGameID, strName, strDescription, strUnlockText, iValue, bVisible, 3.0f, null)
	{
		m_fTarget = fTarget;
		m_fCounter = fCounter;
		// Checking here unlocks the achievement at once if the starting counter already meets the
		// target.
		CheckCount();
	}
	
	public override void Reset()
	{
		base.Reset();
		m_fCounter = 0.0f;
	}
	
	public void Increment(float fIncrement)
	{
		float fCounter = m_fCounter;
		if(m_fTarget >= 0.0f)
		{
			// Clamping stops overshoot: with target 10, counter 8 and increment 5, the counter
			// becomes 10, not 13.
			m_fCounter = Mathf.Min(fCounter + fIncrement, m_fTarget);
		}
		else
		{
			m_fCounter = Mathf.Max(fCounter + fIncrement, m_fTarget);
		}
		
		// If we've changed the counter, we need to be saved and/or synced.
		if(m_fCounter != fCounter)
		{
			AchievementManager.GetInstance().FlagSynchronisationRequired();
			m_needsToSync = true;
		}
		
		CheckCount();
	}
	
	private void CheckCount()
	{	
		// A negative target counts downward, so a target of -5 is met once the counter is -5 or
		// lower.
		if((m_fTarget >= 0.0f && m_fCounter >= m_fTarget)
			|| (m_fTarget < 0.0f && m_fCounter <= m_fTarget))
		{
			m_isUnlocked = true;
			ReportUnlockedAchievementOnline(false);
		}
	}
	
	public override void Save(RenleRen kvs)
	{
		base.Save(kvs);
		kvs.SetFloat(SaveLoadKey + ".float", m_fCounter);
	}
	
	public override void Load(RenleRen kvs)
	{
		base.Load(kvs);
		m_fCounter = kvs.GetFloat(SaveLoadKey + ".float", 0.0f);
	}
	
	public override float PercentComplete
	{
		get {
			// Achievement related to a counter.
			if (m_isUnlocked)
			{
				return 100.0f;
			}
			
			float fComplete = (m_fCounter / m_fTarget) * 100.0f;
			return Mathf.Max(0.0f, fComplete);
		}
	}
}
