using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tracks the state of the <see cref="PlayerCooldown"/> for the cooldown carapace equipped item.
/// </summary>
public class HUDCooldownCarapace : HUDCooldown
{
    private bool m_prevFullyLoaded = true;

    protected override void Init(PlayerCooldown cd)
    {
        base.Init(cd);
        if (cd != null)
        {
            // Replaces any callback already set on this cooldown.
            cd.Callback = OnCooldownReady;
        }
        m_prevFullyLoaded = true; // so that it doesn't flash right away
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
        // Counts loaded charges plus the progress of the next; e.g. 1 loaded, timer 0.25, max 3
        // gives (1 + 0.75) / 3 = 0.58.
        float fill = (numCharges + unloadingFill) / m_playerCooldown.GetMaxCharges();

        // when the last number charge getsfilled, we don't need the smoothing
        bool fullyLoaded = m_playerCooldown.GetNumCharges() == m_playerCooldown.GetMaxCharges();
        if (fullyLoaded)
        {
            fill = 1f;
        }

        // Flash when transitioning to full
        if (fullyLoaded && !m_prevFullyLoaded)
        {
            TriggerFlash();
        }
        m_prevFullyLoaded = fullyLoaded;

        SetBarFill(fill);
        // Shows the alternate colour whenever charges are missing, not only when empty.
        SetColor(!fullyLoaded);
    }

    public void OnCooldownReady()
    {
        // The ready sound plays only once the last charge is back, not for each charge.
        if (m_playerCooldown.GetNumCharges() == m_playerCooldown.GetMaxCharges())
        {
            PTAudio.GetInstance().Play("Player_CarapaceReady", transform.position);
        }
    }
}
