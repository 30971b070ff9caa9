/*
 * Waits for the player to zoom. It succeeds when the normalised zoom exceeds the high fraction,
 * when force touch stays at or above the low fraction for the hold duration, or, with the timeout
 * on, once visible time passes m_timeOut. The zoom source depends on platform: force touch on iOS,
 * the Windows zoom amount on Windows Store or Gameroom, and 0 otherwise. On iOS, success saves
 * whether the pencil or 3D Touch zoom tutorial was seen.
 */
using UnityEngine;
using PT;

public class ZoomTutorial_WaitForZoom : PTTutorialStage
{
    [SerializeField]
    private bool m_useTimeOut;
    [SerializeField]
    private float m_highZoomFraction = 0.7f;
    [SerializeField]
    private float m_lowZoomFraction = 0.3f;
    [SerializeField]
    private float m_lowZoomHoldDuration = 1.0f;
    [SerializeField]
    private float m_timeOut = 5f;

    /// <summary>
    /// float.MaxValue means no hold is in progress, so start plus duration can't be reached.
    /// </summary>
    private float m_lowZoomStartTime = float.MaxValue;
    private bool m_lowZoomHeld;
    private float m_timeVisible;

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();

    }

    public override bool Process(float fTimeStep)
    {
        m_timeVisible += fTimeStep;

        // With a low fraction of 0.3 and a hold of 1.0, a press held at 0.4 from time 10 succeeds
        // at 11. Dropping below 0.3 restarts the hold.
        ProcessLowZoomTimer();

        float zoomLevel = 0;

        if ( ControlsManager.OnOrEmulatingIOS() )
        {
            zoomLevel = ForceTouchProcessor.GetNormForce;
        }
        else if ( ControlsManager.OnOrEmulatingWindowsStore() || ControlsManager.OnOrEmulatingWindowsGameroom() )
        {
            zoomLevel = WindowsControlsManager.Instance.NormalisedZoomAmount;
        }

        // Strictly greater than, while the low-zoom hold uses >=.
        if ( zoomLevel > m_highZoomFraction )
        {
            OnSucceeded();
        } 
        else if ( m_lowZoomHeld && RealTime.time >= m_lowZoomStartTime + m_lowZoomHoldDuration ) 
        {
            OnSucceeded();
        }

        if (m_useTimeOut && m_timeVisible > m_timeOut)
        {
            OnSucceeded();
        }

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    protected override void OnSucceeded()
    {
        // The stylus check decides which of the two seen flags is saved; other platforms save
        // neither.
        if (ControlsManager.OnOrEmulatingIOS())
        {
            if (ControlsManager.State.StylusInUse())
            {
                GameData.GetInstance().GetSettings().SeenTutorial_Zoom_Pencil = true;
            }
            else
            {
                GameData.GetInstance().GetSettings().SeenTutorial_Zoom_3DTouch = true;
            }
        }

        base.OnSucceeded();
    }
    #endregion

    #region Update Methods

    private bool ProcessLowZoomTimer()
    {
        // Reads force touch on every platform, not only where it supplies zoomLevel.
        bool zoomHeld = ForceTouchProcessor.GetNormForce >= m_lowZoomFraction;

        if ( zoomHeld )
        {
            if (!m_lowZoomHeld)
            {
                m_lowZoomHeld = true;
                m_lowZoomStartTime = RealTime.time;
            }
        }
        else if ( m_lowZoomHeld )
        {
            m_lowZoomHeld = false;
            m_lowZoomStartTime = float.MaxValue;
        }

        return zoomHeld;
    }
    #endregion
}
