/*
 * Tutorial that shows only if one of its inspector-enabled triggers matches the current platform
 * and input state; otherwise it completes at once without showing. iOS triggers check Apple Pencil
 * availability and force-touch state. Windows Store or Gameroom triggers check mouse and touch
 * support. Results are OR-ed together, so any single match is enough. While running on iOS, it can
 * abort if pressure controls become unavailable, then hands each step to the base Process.
 */
using UnityEngine;

public class ControlsTutorial : FB_BaseTutorial
{
    #region Inspector Fields
    [Header("iOS Triggers:")]
    [SerializeField]
    private bool m_showIfBothApplePencilAndTouchAvailable = false;
    [SerializeField]
    private bool m_showIfPressureDetectionActive = false;

    [Header("iOS Abort Conditions:")]
    [SerializeField]
    private bool m_abortIfPressureControlsUnavailable = false;
    [SerializeField]
    private bool m_abortIfPlayerIsNotUsingApplePencil = false;

    [Header("Windows Triggers:")]
    [SerializeField]
    private bool m_showIfBothMouseAndTouchAreAvailable = false;
    [SerializeField]
    private bool m_showIfPlayerIsUsingTheMouse = false;
    #endregion

    #region Properties
    public virtual bool IsFBGVariant
    {
        get
        {
            // Always false in this class; subclasses can override it.
            return false;
        }
    }
    #endregion

    #region FB_BaseTutorial Overrides
    public override void Show()
    {
        bool showTutorial = false;
        if (PT.ControlsManager.OnOrEmulatingIOS())
        {
            showTutorial |= (m_showIfBothApplePencilAndTouchAvailable && ForceTouchProcessor.IsPencilAvailable && true);
            showTutorial |= (m_showIfPressureDetectionActive && ForceTouchProcessor.ForceTouchActive);
        }

        if (PT.ControlsManager.OnOrEmulatingWindowsStore() || PT.ControlsManager.OnOrEmulatingWindowsGameroom())
        {
            showTutorial |= (m_showIfBothMouseAndTouchAreAvailable && PT.WindowsControlsManager.Instance.MouseKeyboardSupported && PT.WindowsControlsManager.Instance.TouchSupported);
            showTutorial |= (m_showIfPlayerIsUsingTheMouse && PT.WindowsControlsManager.Instance.MouseInUse);
        }

        // With every trigger left at its default of false, showTutorial stays false and the
        // tutorial completes straight away.
        if (showTutorial)
            base.Show();
        else
            OnCompleted();
    }

    public override void Process(float fTimestep)
    {
        // The abort check is skipped once an abort flow is active, so OnAbort is not raised again
        // on every step.
        if (!m_abortFlowActive)
        {
            if (PT.ControlsManager.OnOrEmulatingIOS() && m_abortIfPressureControlsUnavailable && !ForceTouchProcessor.ForceTouchAvailable)
            {
                OnAbort();
            }
        }

        base.Process(fTimestep);
    }
    #endregion
}
