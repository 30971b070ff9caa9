/*
 * Polls PhotoModeAR.GetArAvailable() once per frame and raises OnArModeAvailable or
 * OnArModeUnavailable only when the value changes. OnEnable fires the event for the current state
 * straight away, so listeners start in sync even if the value never changes afterwards.
 */
using UnityEngine;
using UnityEngine.Events;

public class PhotoModeAR_AvailabilityMonitor : MonoBehaviour
{
    public UnityEvent OnArModeAvailable = new UnityEvent();
    public UnityEvent OnArModeUnavailable = new UnityEvent();

    private bool m_previouslyActive = false;

    private void OnEnable()
    {
        m_previouslyActive = PhotoModeAR.GetArAvailable();
        TriggerUnityEvent(m_previouslyActive);
    }

    private void Update()
    {
        if(m_previouslyActive != PhotoModeAR.GetArAvailable()) // State change
        {
            m_previouslyActive = PhotoModeAR.GetArAvailable();
            TriggerUnityEvent(m_previouslyActive);
        }
    }

    private void TriggerUnityEvent(bool value)
    {
        if(value == true)
        {
            OnArModeAvailable.Invoke();
        }
        else
        {
            OnArModeUnavailable.Invoke();
        }
    }
}
