/*
 * Shows one panel per periodic challenge and keeps that set current while the screen is open.
 * Enter builds the panels and then subscribes RefreshEvents to the challenge collection's refresh
 * notification. Exit destroys the panels and unsubscribes, so Enter and Exit must stay paired.
 * RefreshEvents re-reads the list, finds the soonest expiry in realtime seconds, sorts and filters
 * the list, then rebuilds the panels from it. Each frame, Process compares that expiry with the
 * clock to trigger another refresh, and it leaves the screen once the filtered list is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_EventsOverview : UIFrontEndScreen
{
    [Serializable] public class EventDetails
    {
        public string ID;
        public string Title;
        public int SortID;
    } // EventDetails

    [SerializeField] private EventOverviewPanel m_eventPanelPrefab;
    [SerializeField] private Transform m_panelContainer;
    [SerializeField] private Sprite m_defaultEventSprite;

    /// <summary>
    /// Sorted and filtered list that the panels are built from. It is null until the first
    /// RefreshEvents, and Process treats null or empty as nothing to show.
    /// </summary>
    private List<GameDataPeriodicChallengeBase> m_challengeList;
    private List<EventOverviewPanel> m_eventPanels = new List<EventOverviewPanel>();
    /// <summary>
    /// Time.realtimeSinceStartup value at which the earliest active challenge ends. float.MaxValue
    /// means nothing is pending, so Process never refreshes on time alone.
    /// </summary>
    private float m_nextExpiryAtRealtime = float.MaxValue;

    public override void Enter()
    {
        // Filling the list before base.Enter means the first Process call sees real data instead
        // of null, which would send the player straight back.
        RefreshEvents();
        GameData.GetInstance().GetPeriodicChallengeCollection().SubscribeToPCRefreshed(RefreshEvents);
        base.Enter();
    } // Enter

    public override void Process(float fTimeStep)
    {
        // Leaves the screen when filtering removed every challenge, for example when all are
        // out-levelled or multiplayer, rather than showing an empty container.
        if (m_challengeList == null || m_challengeList.Count == 0)
        {
            PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal);
            return;
        }
        else if (Time.realtimeSinceStartup >= m_nextExpiryAtRealtime)
        {
            // Realtime is used so that scaled or paused game time does not delay the rebuild; the
            // refresh also computes the next expiry.
            RefreshEvents();
        }
        base.Process(fTimeStep);
    } // Process

    /// <summary>Re-check our events to see if one is about to expire.</summary>
    private void RecheckExpiryTimes()
    {
        /// Estimate the time left based on where we are.
        m_nextExpiryAtRealtime = float.MaxValue;
        // Turns each active challenge's remaining TimeSpan into an absolute realtime and keeps the
        // smallest. For example, at realtime 100 with 30 s and 90 s left, the next expiry is 130.
        foreach (GameDataPeriodicChallengeBase challenge in m_challengeList)
        {
            // Expired challenges are skipped; otherwise their expiry would lie in the past and
            // Process would refresh every frame.
            if (challenge.GetChallengeData().m_ChallengeState.Active &&
                challenge.TimeRemaining.TotalSeconds > 0)
            {
                float expireTimeAsRealtime = Time.realtimeSinceStartup + (float)challenge.TimeRemaining.TotalSeconds;
                if (expireTimeAsRealtime < m_nextExpiryAtRealtime)
                    m_nextExpiryAtRealtime = expireTimeAsRealtime;
            }
        }
    } // RecheckExpiryTimes

    public override void Exit()
    {
        DestroyAllPanels();
        GameData.GetInstance().GetPeriodicChallengeCollection().UnSubscribeFromPCRefreshed(RefreshEvents);
        base.Exit();
    } // Exit

    private void OnApplicationPause(bool paused)
    {
        if (paused == false)
        {
            // Leave the screen if we resume from there, for whatever reason.
            PTUIScreenManager.GoBackToScreen("Home", PTUIScreenActivate.Normal);
        }
    } // OnApplicationPause

    private void RefreshEvents()
    {
        m_challengeList = GameData.GetInstance().GetPeriodicChallengeCollection().GetChallengeList();
        // Expiry is computed before filtering, so a challenge that is hidden from the list can
        // still trigger a rebuild when it ends.
        RecheckExpiryTimes();
        // Old panels are destroyed before new ones are created, so each refresh leaves one panel
        // per listed challenge.
        DestroyAllPanels();
        SortAndFilterEvents();
        CreateNewPanels();
    } // RefreshEvents

    private void DestroyAllPanels()
    {
        for (int i = 0; i < m_eventPanels.Count; i++)
        {
            Destroy(m_eventPanels[i].gameObject);
        }
        m_eventPanels.Clear();
    } // DestroyAllPanels

    private void SortAndFilterEvents()
    {
        // Sorts ascending by the definition's list sort order. List.Sort is not stable, so
        // challenges with equal orders may swap places between refreshes.
        m_challengeList.Sort((a, b) =>
        {
            return a.GetChallengeData().m_ChallengeDef.ChallengeListSortOrder.CompareTo(b.GetChallengeData().m_ChallengeDef.ChallengeListSortOrder);
        });

        // Removals are collected first because changing m_challengeList inside its own foreach
        // would throw.
        List<GameDataPeriodicChallengeBase> removeFromTop = new List<GameDataPeriodicChallengeBase>();
        List<GameDataPeriodicChallengeBase> recentCompleteMoveDown = new List<GameDataPeriodicChallengeBase>();

        foreach (GameDataPeriodicChallengeBase challenge in m_challengeList)
        {
            // WasRecentlyEntered(3) splits out-levelled challenges: those not recently entered are
            // dropped, while recent ones stay but move to the end.
            if (IsPlayerKnightLevelTooHigh(challenge) && !challenge.WasRecentlyEntered(3))
            {
                /// If we've out-levelled this event, and haven't just completed it (different flavour text)
                removeFromTop.Add(challenge);
            }
            else if (IsPlayerKnightLevelTooHigh(challenge) && challenge.WasRecentlyEntered(3))
            {
                /// We've just completed it, so give it a different flavour text, but move it to the bottom of the list
                /// with the other paid ones.
                recentCompleteMoveDown.Add(challenge);
            }
            else if (challenge.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer)
            {
                // Multiplayer challenges within the level cap are also kept off this screen.
                removeFromTop.Add(challenge);
            }
        }

        foreach (GameDataPeriodicChallengeBase challenge in removeFromTop)
        {
            m_challengeList.Remove(challenge);
        }

        // Remove followed by Add moves each challenge to the tail in the order it was found. For
        // example, sorted [A,B,C] with A recent and out-levelled becomes [B,C,A].
        foreach (GameDataPeriodicChallengeBase challenge in recentCompleteMoveDown)
        {
            m_challengeList.Remove(challenge);
            m_challengeList.Add(challenge);
        }
    } // SortAndFilterEvents

    private void CreateNewPanels()
    {
        if (m_challengeList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < m_challengeList.Count; ++i)
        {
            GameDataPeriodicChallengeBase event_data = m_challengeList[i];
            CreateEventPanel(event_data, GetUIStateForEvent(event_data));
        }

        // With fewer than three panels the container pivots on its centre; from three panels on,
        // it pivots on its left edge.
        if (m_challengeList.Count < 3)
        {
            m_panelContainer.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        }
        else
        {
            m_panelContainer.GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
        }
    } // CreateNewPanels

    private void CreateEventPanel(GameDataPeriodicChallengeBase challenge, EventOverviewPanel.State initialState)
    {
        EventOverviewPanel panel = UnityEngine.Object.Instantiate(m_eventPanelPrefab);
        panel.name = "EventOverViewPanel_" + challenge.GetChallengeID();
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position.
        panel.transform.SetParent(m_panelContainer, false);
        panel.Setup(challenge, initialState);
        // Tracked so that DestroyAllPanels removes it on the next refresh or on Exit.
        m_eventPanels.Add(panel);
    } // CreateEventPanel

    /// <summary>
    /// Returns the first match in priority order: inactive, then rewards pending or time run out,
    /// then locked, then active. Locked and active each use a previously-complete variant when
    /// AttemptCount is above zero.
    /// </summary>
    private EventOverviewPanel.State GetUIStateForEvent(GameDataPeriodicChallengeBase challenge)
    {
        if (!challenge.GetChallengeData().m_ChallengeState.Active)
        {
            return EventOverviewPanel.State.Inactive;
        }
        // A challenge whose time has reached zero shows as processing rewards even before the flag
        // is set.
        if (challenge.isProcessingRewards() || challenge.TimeRemaining.TotalSeconds <= 0)
        {
            return EventOverviewPanel.State.ProcessingRewards;
        }
        else if (challenge.isProcessingRewards())
        {
            return EventOverviewPanel.State.ProcessingRewards;
        }
        else if (!challenge.DoesPlayerMeetRequirements())
        {
            return challenge.AttemptCount > 0 ? EventOverviewPanel.State.Locked_PreviouslyComplete : EventOverviewPanel.State.Locked;
        }

        return challenge.AttemptCount > 0 ? EventOverviewPanel.State.Active_PreviouslyComplete : EventOverviewPanel.State.Active;
    } // GetUIStateForEvent

    /// <summary>
    /// True only when the player's level is above MaxLevel, so a player exactly at MaxLevel still
    /// qualifies.
    /// </summary>
    private bool IsPlayerKnightLevelTooHigh(GameDataPeriodicChallengeBase challenge)
    {
        int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
        PeriodicChallengeDef ChallengeDef = challenge.GetChallengeData().m_ChallengeDef;
        return playerLevel > ChallengeDef.MaxLevel;
    } // IsPlayerKnightLevelTooHigh
} // UIScreen_EventsOverview
