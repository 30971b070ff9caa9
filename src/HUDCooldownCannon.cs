using GalmeLor.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD element which tracks the state of the <see cref="PlayerCooldown"/> for a cannon.
/// </summary>
public class HUDCooldownCannon : HUDCooldown
{
    public ReplicateImage m_ammoDots;

    private int m_loaded;
    private bool m_prevFullyLoaded = true;
    private int m_capacity = -1;

    public override void Process(PlayerCooldown cd)
    {
        base.Process(cd);
        if (cd == null)
        { // this should not happen
            return;
        }

        int maxCharges = m_playerCooldown.GetMaxCharges();
        int numCharges = m_playerCooldown.GetNumCharges();
        float fill = 1f - m_playerCooldown.GetTimerValue();
        // The timer value is not used as the fill once all charges are loaded, so the bar is
        // forced full.
        bool fullyLoaded = numCharges == maxCharges;
        if (fullyLoaded)
        { // force full, because of how cannon timer value works
            fill = 1f;
        }

        // flash when going from not full to full
        if (fullyLoaded && !m_prevFullyLoaded)
        {
            TriggerFlash();
        }
        m_prevFullyLoaded = fullyLoaded;

        SetBarFill(fill);
        SetColor(m_playerCooldown.GetNumCharges() == 0);

        // The dots are rebuilt only when the capacity or loaded count changes; a single-charge
        // cannon hides them.
        if (maxCharges != m_capacity || numCharges != m_loaded)
        {
            m_capacity = maxCharges;
            m_loaded = numCharges;
            m_ammoDots.numCopies = m_capacity;
            m_ammoDots.litCount = m_loaded;
            m_ammoDots.gameObject.SetActive(m_capacity > 1);
        }
    }
}
