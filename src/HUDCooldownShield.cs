/*
 * Shows shield charges as a row of HUDShieldCharge fills driven by the player cooldown. Each
 * Process call shows one element per maximum charge and hides the rest, then fills elements below
 * the current count fully. The element at the count is filled from the cooldown timer, and the
 * ones after it are left empty.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tracks the state of the <see cref="PlayerCooldown"/> for the shield equipped item.
/// </summary>
public class HUDCooldownShield : HUDCooldown
{
    public HUDShieldCharge[] m_charges;

    /// <summary>
    /// Starts at -1, so the first Process call always sets which elements are visible.
    /// </summary>
    private int m_visibleCharges = -1;

    public override void Process(PlayerCooldown cd)
    {
        base.Process(cd);
        if (cd == null)
        { // this shouldn't happen
            return;
        }

        int maxCharges = m_playerCooldown.GetMaxCharges();
        int numCharges = m_playerCooldown.GetNumCharges();

        // Visibility is only redone when the maximum changes, not on every call.
        if (maxCharges != m_visibleCharges)
        {
            m_visibleCharges = maxCharges;
            for (int i = 0; i < m_charges.Length; ++i)
            {
                m_charges[i].gameObject.SetActive(i < maxCharges);
            }
        }

        // With 2 of 3 charges held, elements 0 and 1 are full and element 2 shows 1 minus the
        // timer.
        for (int i = 0; i < m_charges.Length; ++i)
        {
            if (i < numCharges)
            {
                m_charges[i].SetState(1f);
            }
            else if (i > numCharges)
            {
                m_charges[i].SetState(0f);
            }
            else
            {
                m_charges[i].SetState(1f - m_playerCooldown.GetTimerValue());
            }
        }
    }
}
