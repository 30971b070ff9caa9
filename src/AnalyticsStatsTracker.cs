using System;
using UnityEngine;

/// <summary>
/// Figures gathered while playing for the analytics events: how a mission went (uses of each
/// weapon, kills, checkpoints, play time), how long loading and tutorials took, the frame rate, and
/// whether the last video advert played to the end. Times are real time, less any time the
/// application spent paused.
/// </summary>
public class AnalyticsStatsTracker
{
	public enum ECount
	{
		CannonUses,
		CannonUsesDualTouch,
		CannonUsesForceTouch,
		ShieldUses,
		CarapaceUses,
		Overheats,
		BasicShootingBursts,
		Kills,
		PlayerKills,
		Checkpoints
	}

	private int[] m_counts = new int[Enum.GetValues(typeof(ECount)).Length];

	private float m_pausedTime;
	private float m_pauseStartTime = -1f;

	private float m_levelStartTime = -1f;
	private float m_lastLevelDuration;
	private float m_missionLoadingStartTime = -1f;
	private float m_lastMissionLoadingDuration;
	private float m_tutorialStartTime = -1f;
	private float m_lastTutorialDuration;
	private float m_frontEndEnteredTime = -1f;

	private float m_framerateTotal;
	private int m_framerateSamples;

	private bool m_videoAdvertFinished;

	/// <summary>
	/// Real seconds since start-up, not counting time spent paused.
	/// </summary>
	private float Now
	{
		get { return Time.realtimeSinceStartup - m_pausedTime; }
	}

	public void Count(ECount count)
	{
		m_counts[(int)count]++;
	}

	public int GetCount(ECount count)
	{
		return m_counts[(int)count];
	}

	// ---------------------------------------------------------------- mission

	/// <summary>
	/// Starts a mission: its counts and frame rate samples start again from 0.
	/// </summary>
	public void OnLevelStarted()
	{
		for (int i = 0; i < m_counts.Length; i++)
		{
			m_counts[i] = 0;
		}

		m_framerateTotal = 0f;
		m_framerateSamples = 0;
		m_levelStartTime = Now;
	}

	public void OnLevelEnded()
	{
		if (IsInLevel())
		{
			m_lastLevelDuration = Now - m_levelStartTime;
			m_levelStartTime = -1f;
		}
	}

	public bool IsInLevel()
	{
		return m_levelStartTime >= 0f;
	}

	/// <summary>
	/// Seconds played in the mission in progress, or in the last one once it has ended.
	/// </summary>
	public float GetLevelDuration()
	{
		return IsInLevel() ? Now - m_levelStartTime : m_lastLevelDuration;
	}

	public void OnCheckpointReached()
	{
		Count(ECount.Checkpoints);
	}

	public void OnOverheat()
	{
		Count(ECount.Overheats);
	}

	public void OnEndBasicShooting()
	{
		Count(ECount.BasicShootingBursts);
	}

	/// <summary>
	/// killed may be null when the unit killed is no attackable object of its own (a drop pod's
	/// spawn).
	/// </summary>
	public void OnAttackableKilled(AttackInfo attackInfo, AttackableObject killed)
	{
		Count(ECount.Kills);

		if (attackInfo != null && attackInfo.Source == AttackSource.Player)
		{
			Count(ECount.PlayerKills);
		}
	}

	// ---------------------------------------------------------------- loading and frame rate

	public void OnMissionLoadingStart()
	{
		m_missionLoadingStartTime = Now;
	}

	public void OnMissionLoadingComplete()
	{
		if (m_missionLoadingStartTime >= 0f)
		{
			m_lastMissionLoadingDuration = Now - m_missionLoadingStartTime;
			m_missionLoadingStartTime = -1f;
		}
	}

	public float GetMissionLoadingDuration()
	{
		return m_lastMissionLoadingDuration;
	}

	public void AddFramerateSample(float framesPerSecond)
	{
		m_framerateTotal += framesPerSecond;
		m_framerateSamples++;
	}

	/// <summary>
	/// The mean of this mission's samples; 0 when there are none.
	/// </summary>
	public float GetAverageFramerate()
	{
		return m_framerateSamples > 0 ? m_framerateTotal / m_framerateSamples : 0f;
	}

	// ---------------------------------------------------------------- tutorials and front end

	public void OnTutorialStarted()
	{
		m_tutorialStartTime = Now;
	}

	public void OnTutorialCompleted()
	{
		if (m_tutorialStartTime >= 0f)
		{
			m_lastTutorialDuration = Now - m_tutorialStartTime;
			m_tutorialStartTime = -1f;
		}
	}

	public float GetTutorialDuration()
	{
		return m_lastTutorialDuration;
	}

	/// <summary>
	/// Notes the first arrival at the front end in this session.
	/// </summary>
	public void OnFrontEndEntered()
	{
		if (m_frontEndEnteredTime < 0f)
		{
			m_frontEndEnteredTime = Now;
		}
	}

	/// <summary>
	/// Seconds from start-up to the first arrival at the front end; -1 before it.
	/// </summary>
	public float GetTimeToFrontEnd()
	{
		return m_frontEndEnteredTime;
	}

	// ---------------------------------------------------------------- video adverts

	public void OnVideoAdvertStarted()
	{
		m_videoAdvertFinished = false;
	}

	public void OnVideoAdvertFinished()
	{
		m_videoAdvertFinished = true;
	}

	/// <summary>
	/// True once the last video advert started has played to its end.
	/// </summary>
	public bool IsVideoAdvertFinished()
	{
		return m_videoAdvertFinished;
	}

	// ---------------------------------------------------------------- application

	public void OnApplicationPaused()
	{
		if (m_pauseStartTime < 0f)
		{
			m_pauseStartTime = Time.realtimeSinceStartup;
		}
	}

	public void OnApplicationResumed()
	{
		if (m_pauseStartTime >= 0f)
		{
			m_pausedTime += Time.realtimeSinceStartup - m_pauseStartTime;
			m_pauseStartTime = -1f;
		}
	}

	/// <summary>
	/// A mission still in progress ends here.
	/// </summary>
	public void OnApplicationQuit()
	{
		OnLevelEnded();
	}
}
