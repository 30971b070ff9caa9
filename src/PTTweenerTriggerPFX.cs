/*
 * Starts the assigned ParticleSystem when fired; with none assigned, firing does nothing.
 */
using UnityEngine;

[System.Serializable]
public class PTTweenerTriggerPFX : PTTweenerTrigger
{
    public ParticleSystem m_particleSystem = null;

    public override void TriggerNow()
    {
        if (m_particleSystem != null)
        {
            m_particleSystem.Play();
        }
    }
}
