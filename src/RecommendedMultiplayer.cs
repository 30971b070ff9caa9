/*
 * Recommends multiplayer on the home screen, gated by two cooldowns: one from the last time the
 * card was seen and one from the last multiplayer match start. Refresh computes both cooldowns and
 * can waive the seen cooldown for a run of refreshes through a static counter shared by all
 * instances. OnAboutToShow records the seen time, CheckWantsToBeShown needs both cooldowns clear,
 * and CalculatePriority uses m_firstShowPriority on the refresh that begins a run. Each step does
 * nothing, or hides the card, while the home multiplayer button is inactive.
 */
using UnityEngine;
using System;

//------------------------------------------------------------------------
public class RecommendedMultiplayer : PTRecommendedActivityBase
{
    [SerializeField] private int m_firstShowPriority;
    private bool m_isFirstShowing                                       = false;

    [Header("Cooldowns etc.")]
    [SerializeField] private int m_maxNumberOfTimesToShow               = 1;
    [SerializeField] private float m_cooldownAfterShown_hrs             = 24.0f;
    [SerializeField] private float m_cooldownAfterMPBattle_hrs          = 24.0f;
    [SerializeField] private float m_DEBUG_cooldownAfterShown_hrs       = 2.0f;
    [SerializeField] private float m_DEBUG_cooldownAfterMPBattle_hrs    = 2.0f;
    private bool m_lastShowCooldownActive                               = true;
    private bool m_lastMatchCooldownActive                              = true;

    /// <summary>
    /// Static, so the remaining waivers are shared by every instance.
    /// </summary>
    private static int s_timesToIgnoreTheLastShownCooldown              = 0;

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        if (!UIScreen_Home.MultiplayerButtonIsActive)
        {
            return;
        }
        GameDataPlayer gdp = GameData.GetInstance().GetPlayerData();
        // For example, if the card was last seen at 10:00 with a 24-hour cooldown, the cooldown
        // stays active until 10:00 the next day.
        m_lastShowCooldownActive = DateTime.UtcNow < gdp.LastTimeSawMultiplayerRecActivity + TimeSpan.FromHours(m_cooldownAfterShown_hrs);
        m_lastMatchCooldownActive = DateTime.UtcNow < gdp.LastTimeStartedMultiplayerMatch + TimeSpan.FromHours(m_cooldownAfterMPBattle_hrs);

        // NO COOLDOWNS if we've been asked to show a few times...
        m_isFirstShowing = false;
        // For example, with m_maxNumberOfTimesToShow = 3, the refresh that finds the cooldown
        // expired sets the counter to 2 and marks a first showing. The next two refreshes waive
        // the cooldown even though OnAboutToShow has reset the seen time, leaving the counter at
        // 0. With the default of 1, no waiver follows.
        if (s_timesToIgnoreTheLastShownCooldown > 0)
        {
            // Just ignoring this cooldown.
            m_lastShowCooldownActive = false;
            --s_timesToIgnoreTheLastShownCooldown;
        }
        else if (!m_lastShowCooldownActive)
        {
            // First ignore.
            s_timesToIgnoreTheLastShownCooldown = m_maxNumberOfTimesToShow - 1;
            m_isFirstShowing = true;
        }
    }

    //----------------------------------------------------------------------------

    public override void CalculatePriority()
    {
        m_CurrentPriority = m_isFirstShowing ? m_firstShowPriority : m_StandardPriority;
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        if (!UIScreen_Home.MultiplayerButtonIsActive)
        {
            return false;
        }
        // Both cooldowns must have expired for the card to want showing.
        return !m_lastShowCooldownActive &&
                !m_lastMatchCooldownActive;
    }

    //----------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
        if (!UIScreen_Home.MultiplayerButtonIsActive)
        {
            // Hides the card if the button became inactive after the show check.
            m_ControlledObject.SetActive(false);
        }
        else
        {
            // Stamps the seen time, which restarts the seen cooldown for later refreshes.
            GameData.GetInstance().GetPlayerData().LastTimeSawMultiplayerRecActivity = DateTime.UtcNow;
        }
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        if (UIScreen_Home.MultiplayerButtonIsActive)
        {
            UIScreen_Home.GetInstance().OnMultiplayerBtnPressed();
        }
    }
}
