/*
 * Decides whether to show this tutorial step based on pressure-touch and pencil support. Show
 * completes the step at once if an enabled skip condition holds; otherwise it records the current
 * touch and pencil state before the base display. Process can abort each frame, refreshes that
 * state, then defers to the base.
 */
using UnityEngine;

/// <summary>
/// A tutorial step that is skipped or aborted depending on whether pressure touch and pencil input are available.
/// </summary>
public class ForceTouchTutorial : FB_BaseTutorial
{
    [SerializeField]
    private bool m_skipIfPressureDetectionInactive;

    [SerializeField]
    private bool m_skipIfPencilNotAvailable;

    [SerializeField]
    private bool m_abortIfPressureControlsUnavailable;

    private bool m_3DTouchWasEnabledLastFrame;
    private bool m_stylusInUseLastFrame;

    public override void Show()
    {
        bool skipStep = false;
        // Either enabled condition alone is enough to skip.
        skipStep |= (m_skipIfPressureDetectionInactive && !ForceTouchProcessor.ForceTouchActive);
        skipStep |= (m_skipIfPencilNotAvailable && !ForceTouchProcessor.IsPencilAvailable);

        if (skipStep)
        {
            // Completes without calling base.Show, so the step is never displayed.
            OnCompleted();
            return;
        }

        m_3DTouchWasEnabledLastFrame = ForceTouchProcessor.ForceTouchActive;
        m_stylusInUseLastFrame = ForceTouchProcessor.IsPencilInUse;

        base.Show();
    }

    public override void Process(float fTimestep)
    {
        // Uses ForceTouchAvailable, not ForceTouchActive, and raises the abort only while no abort
        // flow is already active.
        if (!m_abortFlowActive && m_abortIfPressureControlsUnavailable && !ForceTouchProcessor.ForceTouchAvailable)
        {
            OnAbort();
        }

        // Refreshed every frame, after the abort check.
        m_stylusInUseLastFrame = ForceTouchProcessor.IsPencilInUse;
        m_3DTouchWasEnabledLastFrame = ForceTouchProcessor.ForceTouchActive;

        base.Process(fTimestep);
    }
}
