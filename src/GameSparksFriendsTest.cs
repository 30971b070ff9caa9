/*
 * Polls the back end for a friends list on a timer and copies each friend's avatar texture and
 * name into the UI slot with the same index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;


public class GameSparksFriendsTest : MonoBehaviour
{
    [SerializeField] private List<RawImage> m_friendAvatars;
    [SerializeField] private List<Text> m_friendNames;

    /// <summary>
    /// Both Start and each poll push this forward by the retry-login interval, so the first poll
    /// comes one interval after Start.
    /// </summary>
    DateTime m_nextFriendsListRefresh;

    void Start()
    {
        m_nextFriendsListRefresh = DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.RetryLogin);
    }

    void Update()
    {
        if (DateTime.Now > m_nextFriendsListRefresh)
        {
            m_nextFriendsListRefresh = DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.RetryLogin);

            List<BackEndFriend> friends = BackEnd.GetInstance().TestGetBackEndFriends();

            if (friends != null && friends.Count > 0)
            {
                // Friends past the number of avatar slots are ignored, and slots past the friend
                // count keep their old contents; m_friendNames needs at least as many entries as
                // m_friendAvatars.
                for (int i = 0; i < m_friendAvatars.Count; i++)
                {
                    if (i < friends.Count)
                    {
                        m_friendAvatars[i].texture = friends[i].texAvatar;
                        m_friendNames[i].text = friends[i].strDisplayName;
                    }
                }
            }
        }
    }
}
