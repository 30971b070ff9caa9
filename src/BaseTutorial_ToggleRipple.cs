/*
 * Turns a particle ripple effect on or off to match the active input context, with a separate
 * inspector setting for mouse, pencil and finger touch. Init records the particle system's
 * original playOnAwake value as the default. That default is restored whenever none of the three
 * input flags is set. The on/off state is kept in playOnAwake, so Refresh only changes that flag
 * and may stop the system.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class BaseTutorial_ToggleRipple : PTContextDependentObject
{
    [Serializable]
    public class RippleToggleParams
    {
        public bool enable;
    }

    #region Member Data
    ParticleSystem m_myParticleSys;
    bool m_defaultEnableState;

    [SerializeField]
    RippleToggleParams m_desktopMouse = new RippleToggleParams();

    [SerializeField]
    RippleToggleParams m_ipadPencil = new RippleToggleParams();

    [SerializeField]
    RippleToggleParams m_fingerTouch = new RippleToggleParams();
    #endregion

    #region PTContextDependentObject Overrides
    protected override void Init()
    {
        // If no ParticleSystem is found, m_initialised stays false.
        m_myParticleSys = GetComponent<ParticleSystem>();

        if (m_myParticleSys == null)
            return;

        ParticleSystem.MainModule main = m_myParticleSys.main;
        m_defaultEnableState = main.playOnAwake;

        m_initialised = true;
    }

    protected override void Refresh(ContextFlags contextFlags)
    {
        // The checks run in order, so mouse takes priority over pencil, and pencil over finger
        // touch, when several flags are set at once.
        if (contextFlags.Mouse)
        {
            SwapState(m_desktopMouse);
        }
        else if(contextFlags.iPadProPencilInUse)
        {
            SwapState(m_ipadPencil);
        }
        else if(contextFlags.FingerTouch)
        {
            SwapState(m_fingerTouch);
        }
        else
        {
            ResetState();
        }
    }
    #endregion

    #region Private
    private void SwapState(RippleToggleParams swapParams)
    {
        ParticleSystem.MainModule main = m_myParticleSys.main;

        // It acts only when the setting differs, so repeated refreshes with the same state do
        // nothing.
        if(swapParams.enable != main.playOnAwake)
        {
            main.playOnAwake = swapParams.enable;
            // Disabling also stops any running particles. Enabling only sets playOnAwake and does
            // not call Play.
            if(swapParams.enable == false)
                m_myParticleSys.Stop();
        }
    }

    private void ResetState()
    {
        SwapState(new RippleToggleParams() { enable = m_defaultEnableState });
    }
    #endregion
}
