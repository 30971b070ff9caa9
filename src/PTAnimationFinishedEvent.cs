using System;
using UnityEngine;

/// <summary>
/// Receives the animation events of the animator it sits on and hands their int argument to the
/// callback set by code. A one-shot callback is dropped after its first event.
/// </summary>
public class PTAnimationFinishedEvent : MonoBehaviour
{
	private Action<int> m_finishedCallback = null;
	private bool m_clearAfterCall = true;

	public void SetFinishedCallback(Action<int> finishedCallback, bool clearAfterCall = true)
	{
		m_finishedCallback = finishedCallback;
		m_clearAfterCall = clearAfterCall;
	}

	/// <summary>
	/// Called by the animation events.
	/// </summary>
	public void AnimationFinished(int iEvent)
	{
		Action<int> callback = m_finishedCallback;
		if (m_clearAfterCall)
		{
			m_finishedCallback = null;
		}
		if (callback != null)
		{
			callback(iEvent);
		}
	}
}
