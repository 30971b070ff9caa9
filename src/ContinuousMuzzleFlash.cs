/*
 * This variant of MuzzleFlash loops its light: Update counts the timer down and drives the light
 * from it, then refills the timer to m_effectLength when it expires. Stop switches everything off
 * and deactivates the object.
 */
using UnityEngine;

public class ContinuousMuzzleFlash : MuzzleFlash
{

    // Use this for initialization
    public override void Init ()
    {
        if (MuzzleFlashLight != null)
        {
            m_ptLightInitialIntensity = MuzzleFlashLight.LightData.fIntensity;
        }
    }

    void Update()
    {
        if (m_currentEffectTimer > 0.0f)
        {
            m_currentEffectTimer -= Time.deltaTime;
            Update_MuzzleFlashEffect();
        } else
        {
            m_currentEffectTimer = m_effectLength;
        }
    }

    public void Stop()
    {
        for (int i = 0; i < MuzzleFlashParticles.Length; i++)
        {
            MuzzleFlashParticles[i].Stop ();
        }

        // Disabling the point light - can switch to fading if desired
        if (MuzzleFlashLight != null)
        {
            MuzzleFlashLight.enabled = false;
        }
        m_currentEffectTimer = -1.0f;
        gameObject.SetActive(false);
    }

    private void ResetMuzzleFlash()
    {
        MuzzleFlashLight.enabled = true;
    }

    private void Update_MuzzleFlashEffect()
    {
        // Animate intensity
        if (MuzzleFlashLight != null)
        {
            // Intensity is the timer times the recorded intensity, not divided by m_effectLength:
            // with a length of 1 and 0.25 s left, it is a quarter of the starting value.
            MuzzleFlashLight.LightData.fIntensity = m_currentEffectTimer * m_ptLightInitialIntensity;
        }
    }
}
