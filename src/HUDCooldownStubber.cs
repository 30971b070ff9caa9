using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tracks the state of the <see cref="PlayerCooldown"/> for the stubber equipped item.
/// </summary>
public class HUDCooldownStubber : HUDCooldown
{
    private bool m_prevFullyLoaded = true;

    protected override void Init(PlayerCooldown cd)
    {
        base.Init(cd);
    }

    public override void Process(PlayerCooldown cd)
    {
        base.Process(cd);
        if (cd == null)
        { // this shouldn't happen
            return;
        }

        // Fill is nice a smooth going down, but increments in whole numbers going up

        float unloadingFill = 1f - m_playerCooldown.GetTimerValue();
        float numCharges = m_playerCooldown.GetNumCharges();
        // Unlike the carapace, fill is not forced to 1 at full, so it depends on the timer value
        // then.
        float fill = (numCharges + unloadingFill) / m_playerCooldown.GetMaxCharges();

        bool fullyLoaded = numCharges == m_playerCooldown.GetMaxCharges();

        // Flash when transitioning to full
        if (fullyLoaded && !m_prevFullyLoaded)
        {
            TriggerFlash();
        }
        m_prevFullyLoaded = fullyLoaded;

        SetBarFill(fill);
        // The colour follows overheating rather than the charge count.
        SetColor(m_playerCooldown.IsOverheated);
    }
}
