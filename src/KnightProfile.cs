/*
 * Builds a profile of a knight for display from GameSparks script data plus a KnightState and
 * KnightProfileStats passed in by the caller. The constructor parses two ddMMyyyy dates and reads
 * view and identity fields, falling back to defaults when they are missing. When the profile's
 * player ID matches the local GameSparks user, it overwrites the passed-in state and stats with
 * local data. It then looks up a friend record for the social name and recalculates m_playerStats
 * from the knight state. The getters only expose these results.
 */
using System;
using System.Globalization;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

public class KnightProfile : GSDataHelper
{
    public KnightProfile(KnightState ks, KnightProfileStats stats, GSData scriptData)
    {
        m_profileKnightState = ks;
        m_profileKnightStats = stats;

        // A missing key gives an empty string, which fails to parse, so the flag stays false and
        // the getters that depend on it return null.
        m_hasLastUpdatedDate = DateTime.TryParseExact(
            GetStringWithDefault(scriptData, "lastOnline", string.Empty),
            "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out m_lastUpdated);
            
        m_hasLastViewedInfo = DateTime.TryParseExact(
            GetStringWithDefault(scriptData, "lastView", string.Empty),
            "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out m_lastViewed);

        // When the key is absent the view count defaults to 1, not 0.
        m_viewCount = GetIntWithDefault(scriptData, "numViews", 1);

        m_lastViewedDisplayName = GetStringWithDefault(scriptData, "lastViewBy", string.Empty);

        m_lastViewedUID = GetStringWithDefault(scriptData, "lastViewByPlayerId", string.Empty);

        m_playerId = GetStringWithDefault(scriptData, "playerId", string.Empty);

        m_displayName = GetStringWithDefault(scriptData, "playerDisplayName", string.Empty);

        m_isLocalPlayer = m_playerId == null || m_playerId == BackEnd.GetInstance().GameSparksUserID;
        // This mutates the objects the caller passed in, so the caller's KnightState and stats are
        // changed too.
        if (m_isLocalPlayer)
        {
            m_profileKnightState.CopyFrom(GameData.GetInstance().GetMainKnightState());
            m_profileKnightStats.PopulateForLocalPlayer();
        }

        var friends = BackEnd.GetInstance().GetFriends();
        // m_friend may be null; in that case m_socialName keeps its empty default.
        m_friend = friends.GetFriendByUserID(m_playerId);

        m_accountName = m_displayName;

        if (m_friend != null)
        {
            // A friend entry marked as the local player takes its social name from BackEnd rather
            // than from the friend record.
            if (!m_friend.bIsLocalPlayer)
            {
                m_socialName = m_friend.GetSocialName();
            }
            else
            {
                m_socialName = BackEnd.GetInstance().GetPlayerSocialName(false);
            }
        }
    
        // This must run after the local-player copy so that the stats reflect the copied state.
        m_profileKnightState.RecalcStats(m_playerStats);

    }

    public string GetAccountName()
    {
        return m_accountName;
    }

    public string GetSocialName()
    {
        return m_socialName;
    }

    public KnightState GetKnightState()
    {
        return m_profileKnightState;
    }

    public KnightProfileStats GetProfileStats()
    {
        return m_profileKnightStats;
    }

    public BackEndFriend GetFriend()
    {
        return m_friend;
    }

    public PlayerStats GetPlayerStats()
    {
        return m_playerStats;
    }

    public string GetLastOnlineString()
    {
        if (!m_hasLastUpdatedDate)
            return null;

        // The "d" format uses the current culture's short date pattern.
        return GameText.Get("STR_KNIGHT_PROFILE_LAST_ONLINE", false) + " " + m_lastUpdated.ToString("d");
    }

    public string GetViewCountString()
    {
        // The view count is gated on the last-online date being parsed, not on numViews, and its
        // label is English-only text.
        if (!m_hasLastUpdatedDate)
            return null;
        if (PTLanguages.GetCurrentLanguage() != PTLanguage.en_GB && PTLanguages.GetCurrentLanguage() != PTLanguage.en_US)
            return null;

        return "Profile Views: " + m_viewCount;
    }

    public string GetLastOnlineDate()
    {
        if (!m_hasLastUpdatedDate)
            return null;

        return m_lastUpdated.ToString("d");
    }

    public bool IsLocalPlayer()
    {
        return m_isLocalPlayer;
    }

    /// <summary>
    /// m_lastUpdated and m_lastViewed are only meaningful when their matching has-flag is true.
    /// </summary>
    DateTime m_lastUpdated = DateTime.MinValue;
    bool m_hasLastUpdatedDate;

    int m_viewCount = 1;

    bool m_hasLastViewedInfo;
    DateTime m_lastViewed = DateTime.MinValue;

    bool m_isLocalPlayer;

    String m_lastViewedDisplayName = String.Empty;
    String m_lastViewedUID = String.Empty;
    String m_playerId = String.Empty;
    String m_displayName = String.Empty;
    String m_accountName = String.Empty;
    String m_socialName = String.Empty;

    KnightState m_profileKnightState;
    KnightProfileStats m_profileKnightStats;
    BackEndFriend m_friend;

    PlayerStats m_playerStats = new PlayerStats();
}
