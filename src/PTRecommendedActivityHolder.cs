using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A carousel of recommended activities (the PTRecommendedActivityBase components below it). The
/// activities that want to be shown take turns in the centre slot in priority order: each stays
/// for the display time, then slides out to the left while the next one slides in from the right.
/// A blocker stays until it is re-evaluated away.
/// </summary>
public class PTRecommendedActivityHolder : MonoBehaviour
{
	[SerializeField]
	private float m_displayTime = 5.0f;

	[SerializeField]
	private float m_transitionTime = 0.4f;

	[SerializeField]
	private GameObject m_highlight;

	private PTRecommendedActivityBase[] m_activities = null;
	private List<PTRecommendedActivityBase> m_wantedActivities = new List<PTRecommendedActivityBase>();

	private PTRecommendedActivityBase m_currentActivity = null;
	private PTRecommendedActivityBase m_outgoingActivity = null;

	private float m_displayTimer = 0.0f;
	/// <summary>
	/// From 0 to 1 while a transition runs; below 0 when none does.
	/// </summary>
	private float m_transitionProgress = -1.0f;

	private bool m_paused = false;
	private bool m_reEvaluateOnDialogClose = false;

	private void Awake()
	{
		InitIfRequired();
	}

	private void InitIfRequired()
	{
		if (m_activities != null)
		{
			return;
		}

		m_activities = GetComponentsInChildren<PTRecommendedActivityBase>(true);
		for (int i = 0; i < m_activities.Length; i++)
		{
			m_activities[i].SetActivityHolder(this);
			m_activities[i].InitIfRequired();
			m_activities[i].HideActivity();
		}
	}

	/// <summary>
	/// Refreshes every activity, re-evaluates which are wanted and puts the first in the centre.
	/// The carousel then stays still while paused.
	/// </summary>
	public void Refresh(bool pause)
	{
		InitIfRequired();
		m_paused = pause;
		m_reEvaluateOnDialogClose = false;

		for (int i = 0; i < m_activities.Length; i++)
		{
			m_activities[i].Refresh();
		}

		ReEvaluateActivities();
		if (m_currentActivity == null || !m_wantedActivities.Contains(m_currentActivity))
		{
			ChangeActivityImmediately();
		}
	}

	public void Pause(bool pause)
	{
		m_paused = pause;
	}

	/// <summary>
	/// Moves on to the next wanted activity straight away, without sliding.
	/// </summary>
	public void ChangeActivityImmediately()
	{
		EndTransition();

		PTRecommendedActivityBase next = GetNextActivity();
		if (next != m_currentActivity && m_currentActivity != null)
		{
			m_currentActivity.HideActivity();
		}

		m_currentActivity = next;
		if (m_currentActivity != null)
		{
			m_currentActivity.SetToPosition(PTRecommendedActivityBase.eMoveToPosition.CENTRE);
			m_currentActivity.ShowActivity();
		}

		m_displayTimer = m_displayTime;
		UpdateHighlight();
	}

	/// <summary>
	/// After an activity was used: re-evaluates, and slides to the next one now.
	/// </summary>
	public void ReEvaluateActivitiesAndTransitionNow()
	{
		m_reEvaluateOnDialogClose = false;
		ReEvaluateActivities();
		BeginTransition();
	}

	/// <summary>
	/// As ReEvaluateActivitiesAndTransitionNow, once the dialog the activity opened has closed.
	/// </summary>
	public void ReEvaluateAndTransitionOnDialogClose()
	{
		m_reEvaluateOnDialogClose = true;
	}

	private void Update()
	{
		if (m_reEvaluateOnDialogClose)
		{
			if (!PTUIDialogManager.IsDialogActiveOrQueued())
			{
				ReEvaluateActivitiesAndTransitionNow();
			}
			return;
		}

		if (m_transitionProgress >= 0.0f)
		{
			UpdateTransition();
			return;
		}

		if (m_paused || m_currentActivity == null || m_currentActivity.GetIsBlocker())
		{
			return;
		}

		m_displayTimer -= RealTime.deltaTime;
		if (m_displayTimer <= 0.0f)
		{
			ReEvaluateActivities();
			BeginTransition();
		}
	}

	/// <summary>
	/// The wanted activities in priority order; one that must show comes first.
	/// </summary>
	private void ReEvaluateActivities()
	{
		InitIfRequired();
		m_wantedActivities.Clear();
		for (int i = 0; i < m_activities.Length; i++)
		{
			m_activities[i].CalculatePriority();
			if (m_activities[i].ActivityWantsToBeShown())
			{
				m_wantedActivities.Add(m_activities[i]);
			}
		}

		PTRecommendedActivityBase[] sorted = m_wantedActivities.ToArray();
		Array.Sort(sorted, PTRecommendedActivityBase.SortByPriority());
		m_wantedActivities.Clear();
		m_wantedActivities.AddRange(sorted);
	}

	/// <summary>
	/// The wanted activity after the current one, wrapping round; the first when the current one
	/// is no longer wanted; null when none is.
	/// </summary>
	private PTRecommendedActivityBase GetNextActivity()
	{
		if (m_wantedActivities.Count == 0)
		{
			return null;
		}

		int index = m_wantedActivities.IndexOf(m_currentActivity);
		return m_wantedActivities[(index + 1) % m_wantedActivities.Count];
	}

	private void BeginTransition()
	{
		EndTransition();

		PTRecommendedActivityBase next = GetNextActivity();
		if (next == m_currentActivity || m_currentActivity == null || next == null)
		{
			ChangeActivityImmediately();
			return;
		}

		m_outgoingActivity = m_currentActivity;
		m_currentActivity = next;
		m_currentActivity.SetToPosition(PTRecommendedActivityBase.eMoveToPosition.RIGHT);
		m_currentActivity.ShowActivity();
		m_transitionProgress = 0.0f;
		UpdateHighlight();
	}

	private void UpdateTransition()
	{
		m_transitionProgress += RealTime.deltaTime / Mathf.Max(m_transitionTime, 0.001f);
		m_outgoingActivity.MoveToFraction(PTRecommendedActivityBase.eMoveToPosition.CENTRE, PTRecommendedActivityBase.eMoveToPosition.LEFT, m_transitionProgress);
		m_currentActivity.MoveToFraction(PTRecommendedActivityBase.eMoveToPosition.RIGHT, PTRecommendedActivityBase.eMoveToPosition.CENTRE, m_transitionProgress);
		if (m_transitionProgress >= 1.0f)
		{
			EndTransition();
			m_displayTimer = m_displayTime;
		}
	}

	private void EndTransition()
	{
		if (m_transitionProgress < 0.0f)
		{
			return;
		}

		m_transitionProgress = -1.0f;
		if (m_outgoingActivity != null && m_outgoingActivity != m_currentActivity)
		{
			m_outgoingActivity.HideActivity();
			m_outgoingActivity.SetToPosition(PTRecommendedActivityBase.eMoveToPosition.CENTRE);
		}
		m_outgoingActivity = null;
		if (m_currentActivity != null)
		{
			m_currentActivity.SetToPosition(PTRecommendedActivityBase.eMoveToPosition.CENTRE);
		}
	}

	private void UpdateHighlight()
	{
		m_highlight.SetActive(m_currentActivity != null && m_currentActivity.GetShouldHighlight());
	}
}
