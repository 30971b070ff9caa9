/*
 * Tutorial stage that shows an input-choice popup. On iOS with stylus support it shows pencil
 * versus finger, and on Windows Store with mouse and touch it shows mouse versus finger. On any
 * other setup it aborts the parent tutorial. It notes the real time at entry and succeeds once the
 * left mouse button is held after the minimum display time, hiding both popups.
 */
using UnityEngine;

public class ControlOptionsPopup : PTTutorialStage
{
    #region Member Data
    [SerializeField]
    private float m_minimumDisplayTime = 0.75f;
    /// <summary>
    /// Starts at float.MaxValue, so before OnEnter the elapsed time in Process is negative and no
    /// click can complete the stage.
    /// </summary>
    private float m_displayTime = float.MaxValue;
    private TutorialHUD m_tutHud;
    #endregion

    #region Tutorial Stage Overrides
    public override void OnEnter()
    {
        base.OnEnter();
        // Uses unscaled real time, so the minimum display time holds even while game time is
        // paused or scaled.
        m_displayTime = Time.realtimeSinceStartup;

        // Get the tutorial hud to show the pop up on
        m_tutHud = Game.GetInstance().GetTutorialHUD();

        if (PT.ControlsManager.OnOrEmulatingIOS() && PT.ControlsManager.State.StylusSupported())           // iOS with stylus supported
        {
            m_tutHud.TogglePencilVersusFingerPopup(true);                                                       // Show this popup
        }
        else if (PT.ControlsManager.OnOrEmulatingWindowsStore() && PT.ControlsManager.State.MouseKeyboardSupported() && PT.ControlsManager.State.TouchSupported()) // Windows with mouse and touch support
        {
            m_tutHud.ToggleMouseVersusFingerPopup(true);                                                        // Show appropriate popup
        }
        else
        {
            m_parentTutorial.OnAbort();
        }
    }

    public override bool Process(float fTimeStep)
    {
        float currTimeShown = Time.realtimeSinceStartup - m_displayTime;
        // With the default 0.75s, a press 0.5s after entry is ignored. A button still held at
        // 0.75s or later completes the stage.
        if (Input.GetMouseButton(0) && currTimeShown >= m_minimumDisplayTime)
        {
            Hide();
            OnSucceeded();
        }

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void Hide()
    {
        base.Hide();
        // Both popups are switched off, whichever one OnEnter showed.
        m_tutHud.TogglePencilVersusFingerPopup(false);
        m_tutHud.ToggleMouseVersusFingerPopup(false);
    }
    #endregion
}
