using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Expose an 'instance-less' event trigger for any underlying XR implementations on mode changing.
/// This component does not require a singleton to exist for this AR implementation managed
/// on PhotoModeAR.
/// </summary>
public class PhotoModeAR_ActivationMonitor : MonoBehaviour 
{
    public UnityEvent OnArModeActivated = new UnityEvent();
    public UnityEvent OnArModeDeactivated = new UnityEvent();

    private bool m_previouslyActive;

    void OnEnable()
    {
        // Fires the event for the current state on every enable, so listeners get the right state
        // even if the mode changed while this was disabled.
        m_previouslyActive = PhotoModeAR.GetArEnabled();
        TriggerUnityEvent(m_previouslyActive);
    }
    void LateUpdate()
    {
        // Compared in LateUpdate, so a change made during Update is reported within the same
        // frame, at most once per frame.
        if(m_previouslyActive != PhotoModeAR.GetArEnabled())
        {
            m_previouslyActive = PhotoModeAR.GetArEnabled();
            TriggerUnityEvent(m_previouslyActive);
        }
    }

    private void TriggerUnityEvent(bool value)
    {
        if(value)
        {
            OnArModeActivated.Invoke();
        }
        else
        {
            OnArModeDeactivated.Invoke();
        }
    }
}
