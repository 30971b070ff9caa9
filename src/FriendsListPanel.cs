/*
 * Shows the friends list as rows sorted by level, then by gear rating, both highest first, and
 * reuses row objects cloned from a template. Tapping a row starts a knight profile download.
 * ProcessKnightProfileRequests, called repeatedly, then opens the profile screen or an error
 * dialog once the download settles.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendsListPanel : MonoBehaviour
{
    [SerializeField] private GameObject         m_listEntryTemplate         = null;
    [SerializeField] private Transform          m_listEntryParent           = null;
    [SerializeField] private PTUIDialogDefinition m_profileErrorDialogDef   = null;
    [SerializeField] private GameObject         m_youHaveNoFriends          = null;
    [SerializeField] private PTUIToolTip        m_tapFriendToolTip          = null;

    private List<FriendsListEntry>              m_listEntries               = new List<FriendsListEntry>();
    private bool                                m_knightProfileRequested    = false;

    public void Refresh()
    {
        // The template stays hidden; clones copy this inactive state and are shown only once
        // filled.
        m_listEntryTemplate.SetActive(false);
        List<BackEndFriend> friends = BackEnd.GetInstance().GetFriends().GetFriends();
        // Sorting a copy leaves BackEnd's live list in its received order.
        List<BackEndFriend> friendsCopy = new List<BackEndFriend>();

        // Player does not have any friends
        m_youHaveNoFriends.SetActive(friends.Count < 2);

        // Mark all entries as inactive.
        foreach (FriendsListEntry friend in m_listEntries)
        {
            // Rows left over from a longer earlier list stay hidden.
            friend.gameObject.SetActive(false);
        }

        // If we have no friends (excluding self) don't bother sorting and displaying
        if (friends.Count >= 2)
        {
            foreach (BackEndFriend friend in friends)
            {
                friendsCopy.Add(friend);
            }

            friendsCopy.Sort((BackEndFriend f1, BackEndFriend f2) =>
                {
                    // Descending order: for levels 5 and 8, 8 - 5 = 3 is positive, so the level-8
                    // friend sorts first. Equal levels fall back to gear rating.
                    int levelComp = f2.iLevel - f1.iLevel;
                    if (levelComp != 0)
                    {
                        return levelComp;
                    }
                    else
                    {
                        return f2.iGearRating - f1.iGearRating;
                    }
                }
            );

            // Rows are only ever added, never destroyed, so the pool matches the largest list
            // shown so far.
            for (int i = 0; i < friendsCopy.Count; i++)
            {
                if (i >= m_listEntries.Count)
                {
                    FriendsListEntry entry = Instantiate(m_listEntryTemplate).GetComponent<FriendsListEntry>();
                    entry.transform.SetParent(m_listEntryParent, false);
                    m_listEntries.Add(entry);
                }
                // The local player is sorted with everyone else and highlighted wherever it lands.
                m_listEntries[i].Init(friendsCopy[i], friendsCopy[i].bIsLocalPlayer, i);
                m_listEntries[i].gameObject.SetActive(true);
            }

            if (GameData.GetInstance().ShouldShowOneTimeToolTip("ViewKnight.TapAFriend"))
                m_tapFriendToolTip.Show(true);
        }        
    }

    /// <summary>
    /// Clearing first keeps a stale result from an earlier request from being read as this one's.
    /// </summary>
    public void OnEntryTapped(string playerId)
    {
        BackEnd.GetInstance().ClearDownloadedKnightProfile();
        BackEnd.GetInstance().RequestKnightProfile(playerId, null);
        m_knightProfileRequested = true;
    }

    /// <summary>
    /// Any state other than Success or Failure leaves the flag set, so the next call checks again;
    /// both outcomes clear the download.
    /// </summary>
    public void ProcessKnightProfileRequests()
    {
        if (m_knightProfileRequested)
        {
            KnightProfileState state = BackEnd.GetInstance().GetDownloadedKnightProfileState();

            if (state == KnightProfileState.Success)
            {
                UIScreen_KnightProfile.SetKnightProfile(BackEnd.GetInstance().GetDownloadedKnightProfile());
                UIActions.GetInstance().GoToScreen("KnightProfile");
                m_knightProfileRequested = false;
                BackEnd.GetInstance().ClearDownloadedKnightProfile();
            }
            if (state == KnightProfileState.Failure)
            {
                UIActions.GetInstance().RequestDialog(m_profileErrorDialogDef);
                m_knightProfileRequested = false;
                BackEnd.GetInstance().ClearDownloadedKnightProfile();
            } // if
        } // if

    } // func
} // class
