/*
 * Holds a mission's running score state: score, elapsed time, XP, kills, misses, stop times,
 * revives, loot and the last checkpoint. CopyFrom copies that state from another instance field by
 * field.
 */
using System.Collections.Generic;

public class ScoreDataStore
{
	public int   m_score     = 0;
	public float m_timeElapsed = 0.0f;
	public float m_xp        = 0.0f;
	
	public int   m_kills     = 0;
	public int   m_misses    = 0;
	public float m_playerExpectedStopTime = 0.0f;
	public float m_playerActualStopTime   = 0.0f;
    public int m_reviveCount = 0;
    public List<InventoryItem>   m_loot      = new List<InventoryItem>();

	public string m_checkpointSpline = string.Empty;
	/// <summary>
	/// The starting checkpoint is an empty spline name with index -1, until SetCheckpoint records a
	/// spline and point.
	/// </summary>
	public int m_checkpointIdx = -1;

	public void CopyFrom( ScoreDataStore src )
	{
		m_score			  = src.m_score;
		m_timeElapsed	  = src.m_timeElapsed;
		m_xp              = src.m_xp;
		m_kills			  = src.m_kills;
		m_misses		  = src.m_misses;
		m_playerActualStopTime = src.m_playerActualStopTime;
		m_playerExpectedStopTime = src.m_playerExpectedStopTime;
		// Clears and refills its own list instead of taking the source's list reference, so adding
		// or removing entries later on either store does not change the other.
		m_loot.Clear();
		foreach( InventoryItem item in src.m_loot )
		{
			m_loot.Add(item);
		}
		m_checkpointSpline = src.m_checkpointSpline;
		m_checkpointIdx = src.m_checkpointIdx;
		m_reviveCount = src.m_reviveCount;
	}

	public void SetCheckpoint( string splineName, int splinePoint )
	{
		m_checkpointSpline = splineName;
		m_checkpointIdx = splinePoint;
	}
};
