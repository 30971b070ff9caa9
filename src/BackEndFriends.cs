/*
 * Keeps the player's friends list in memory and maintains it from a per-frame Update.
 * RefreshFriendsList only flags a refresh; Update later sends the request through BackEnd, holding
 * it back while a logged-in Facebook user name is still unknown, and OnFriendsReceived rebuilds
 * the list with the local player first. GetAvatarPics then fills in avatars, and Update keeps
 * calling it on two timers while any entry lacks a real texture. Score-beat notices set by
 * SetScoreBeat stay on the friend entries until Update queues them as popups.
 */
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System.Diagnostics;

public class BackEndFriends
{
    /// <summary>
    /// All three timers start at the current time, so the first later Update triggers a friends
    /// refresh at once.
    /// </summary>
    public BackEndFriends()
    {
        m_nextFriendsListRefresh = System.DateTime.Now;
        m_nextAvatarCheck = System.DateTime.Now;
        m_nextAvatarRecievedCheck = System.DateTime.Now;
    }

    /// <summary>
    /// Because the timers go back to now, the next Update starts a fresh refresh.
    /// </summary>
    public void Reset()
    {
        m_friends.Clear();

        m_isAwaitingAvatars = false;
        m_refreshExternalFriends = false;
        m_refreshRequested = false;

        m_nextFriendsListRefresh = System.DateTime.Now;
        m_nextAvatarCheck = System.DateTime.Now;
        m_nextAvatarRecievedCheck = System.DateTime.Now;
    }

    /// <summary>
    /// Only marks a refresh for Update to carry out. It also pushes the periodic timer a full
    /// interval ahead, so a manual call postpones the next automatic one. A later call with false
    /// replaces a pending true.
    /// </summary>
    public void RefreshFriendsList(bool bRefreshExternalFriends = false)
    {
        m_refreshRequested = true;
        m_refreshExternalFriends = bRefreshExternalFriends;

        m_nextFriendsListRefresh = System.DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.FriendsList);
    }

    public void Update()
    {
        // Because RefreshFriendsList moves this timer forward, this fires once per interval rather
        // than every frame.
        if (System.DateTime.Now > m_nextFriendsListRefresh)
        {
            // Periodically check if there are external changes to the
            // facebook, or gamecenter friends lists.
            RefreshFriendsList(bRefreshExternalFriends: true);
        }

        if (m_refreshExternalFriends)
        {
            m_refreshExternalFriends = false;
        }

        // Request the friends data from the server.
        if (m_refreshRequested)
        {
            bool bAwaitingFacebookName = false;

            if (PTFacebook.IsLoggedIn())
            {
                // If we're using facebook and we're logged in then we need to request our facebook
                // name from the FB api before requesting the friends list from the server.
                bAwaitingFacebookName |= (PTFacebook.UserName == null);
            }

            // m_refreshRequested is cleared only when the request goes out; while deferred it
            // stays set, and this check repeats on every Update until the Facebook name arrives.
            if (!bAwaitingFacebookName)
            {
                m_refreshRequested = false;
                GetFriendsList();
            }
        }

        // Retrieve avatar pics that we're going to display.
        if (m_isAwaitingAvatars)
        {
            if (System.DateTime.Now > m_nextAvatarCheck)
            {
                // The request timer may issue new Facebook avatar requests, at the interval
                // BackEnd supplies.
                m_nextAvatarCheck = System.DateTime.Now + BackEnd.GetInstance().GetRefreshInterval(RefreshInterval.AvatarRequest);
                GetAvatarPics(false);
            }

            if (System.DateTime.Now > m_nextAvatarRecievedCheck)
            {
                // The receive timer only picks up textures that have already arrived, every 2
                // seconds, without sending requests.
                m_nextAvatarRecievedCheck = System.DateTime.Now + m_avatarRecieveInterval;
                GetAvatarPics(true);
            }
        }

        // Runs on every Update, so a notice set by SetScoreBeat is queued at the next call.
        DisplayScoreBeatenPopups();
    }

    public void GetFriendsList()
    {
        BackEnd.GetInstance().RequestCombinedFriends(OnFriendsReceived);
    }

    public void OnFriendsReceived(List<GSData> friendData)
    {
        // Clears the same list object that GetFriends hands out, so holders see it rebuilt in
        // place. The local player is always entry 0, so a player with no friends has a count of 1.
        m_friends.Clear();

        // Add ourself to the list first.
        BackEndFriend itemSelf = new BackEndFriend();
        itemSelf.strUID = BackEnd.GetInstance().GameSparksUserID;
        itemSelf.strDisplayName = BackEnd.GetInstance().GameSparksDisplayName;
        itemSelf.strFacebookID = PTFacebook.UserID;
        itemSelf.strGameCenterID = BackEnd.GetInstance().GameCenterPlayerID;

        itemSelf.iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
        itemSelf.iGearRating = GameData.GetInstance().GetPlayerData().GetPlayerKnightGearScore();
        itemSelf.iDefaultAvatar = 0;

        itemSelf.bIsLocalPlayer = true;

        m_friends.Add(itemSelf);
       
        if (friendData != null)
        {
            foreach (GSData item in friendData)
            {
                BackEndFriend newItem = new BackEndFriend();
                newItem.strUID = item.GetString("userId");
                newItem.strDisplayName = item.GetString("userName");
                newItem.strFacebookID = item.GetString("facebookId");
                newItem.strGameCenterID = item.GetString("gameCenterId");

                newItem.strFacebookName = item.GetString("facebookName");
                newItem.strGameCenterName = item.GetString("gameCenterName");

                // Missing values fall back to 1, while the local entry uses avatar 0.
                newItem.iLevel = item.GetInt("level").GetValueOrDefault(1);
                newItem.iGearRating = item.GetInt("gearRating").GetValueOrDefault(1);
                newItem.iDefaultAvatar = item.GetInt("avatar").GetValueOrDefault(1);

                m_friends.Add(newItem);
            }
        }

        // get the avatars for each user
        GetAvatarPics();
    }

    public int GetNumFriends()
    {
        return m_friends.Count;
    }

    /// <summary>
    /// Returns the live list, not a copy; FriendsListPanel copies it before sorting.
    /// </summary>
    public List<BackEndFriend> GetFriends()
    {
        return m_friends;
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching UID, the local player included,
    /// or null when none matches.
    /// </summary>
    public BackEndFriend GetFriendByUserID(string strUID)
    {
        int iNumFriends = m_friends.Count;
        for (int iCurrFriend = 0; iCurrFriend < iNumFriends; iCurrFriend++)
        {
            if (m_friends[iCurrFriend].strUID == strUID)
            {
                return m_friends[iCurrFriend];
            }
        }
        return null;
    }

    /// <summary>
    /// Runs for each entry without a non-default avatar. It takes a Facebook texture that is
    /// already cached or, unless bOnlyCheckForRecieved is set, requests it. The local player
    /// without a Facebook ID may take the Play Games image instead.
    /// </summary>
    protected void GetAvatarPics(bool bOnlyCheckForRecieved = false)
    {
        int iNumFriends = m_friends.Count;
        int iNumOutstandingAvatars = 0;

        for (int iCurrFriend = 0; iCurrFriend < iNumFriends; iCurrFriend++)
        {
            BackEndFriend friend = m_friends[iCurrFriend];

            if (friend.texAvatar == null || friend.bHasDefaultAvatar == true)
            {
                // First try facebook if we're logged into facebook.
                if (string.IsNullOrEmpty(friend.strFacebookID) == false && PTFacebook.IsLoggedIn())
                {
                    UnityEngine.Texture2D texAvatar = PTFacebook.GetFriendAvatarTexture(friend.strFacebookID);
                    if (texAvatar != null)
                    {
                        // Clamp keeps the image edges from wrapping when the texture is sampled.
                        texAvatar.wrapMode = UnityEngine.TextureWrapMode.Clamp;
                        friend.texAvatar = texAvatar;
                        friend.bHasDefaultAvatar = false;
                    }
                    else
                    {
                        // Request FB avatar.
                        if (bOnlyCheckForRecieved == false)
                            PTFacebook.RequestFriendAvatar(friend.strFacebookID);
                    }
                }
                // Game Center avatars are not retrieved.
                else if (string.IsNullOrEmpty(friend.strGameCenterID) == false)
                {
                }
                // Finally check the local player's Play Games Service avatar.
                else if (friend.bIsLocalPlayer && string.IsNullOrEmpty(friend.strFacebookID) &&
                    PTGPGServicesManager.GetInstance().IsAuthenticated())
                {
                    UnityEngine.Texture2D texAvatar = PTGPGServicesManager.GetInstance().GetLocalPlayerImage();
                    if (texAvatar != null)
                    {
                        texAvatar.wrapMode = UnityEngine.TextureWrapMode.Clamp;
                        friend.texAvatar = texAvatar;
                        friend.bHasDefaultAvatar = false;
                    } // if
                }
            } // if

            // An entry with only a Game Center ID, or one no branch above can serve, is never
            // filled, so it stays counted and keeps the avatar timers running.
            if (friend.texAvatar == null ||
                friend.bHasDefaultAvatar == true)
            {
                iNumOutstandingAvatars++;
            } // if
        } // for

        m_isAwaitingAvatars = iNumOutstandingAvatars > 0;

    } // func

    /// <summary>
    /// Each pending ID is split into level and challenge IDs. A non-null level ID means a regular
    /// level, whose level and challenge names go into the notice. Otherwise it is a global
    /// challenge: the challenge ID itself is shown, with no level name.
    /// </summary>
    public void DisplayScoreBeatenPopups()
    {
        foreach (var friend in m_friends)
        {
            if (friend.strScoreBeatChallengeId != null)
            {
                string levelID, challengeID;
                var title = System.Reflection.MethodBase.GetCurrentMethod().Name;

                GSManager.ParseLevelAndChallengeStringIDFromFriendBeaten(friend.strScoreBeatChallengeId, out levelID, out challengeID);

                var listedNotification = PTUINotificationManager.GetListedNotification("UIScoreBeatNotification");
                UIScoreBeatNotificationData data = null;
                if (levelID != null) //regular level
                {
                    GameDataLevel gdl = GameData.GetInstance().GetLevelByID(levelID);
                    GameDataChallenge challenge = gdl.GetChallenge(challengeID);
                    data = new UIScoreBeatNotificationData(
                            listedNotification,
                            friend,
                            gdl.GetName(),
                            challenge.GetChallengeIdStringLocalisationId());
                }
                else //Global challenge
                {
                    string levelName = challengeID;
                    data = new UIScoreBeatNotificationData(
                            listedNotification,
                            friend,
                            null, //Global challenges have no level
                            levelName);
				}

                PTUINotificationManager.QueueEntry(data);
                // Clearing the ID means each beat is queued once.
                friend.strScoreBeatChallengeId = null;
            }
        }
    }

    /// <summary>
    /// Sets the notice on every entry whose UID matches, replacing any pending one; an unknown UID
    /// changes nothing. The ID lives on the entry object, so it is lost if OnFriendsReceived
    /// rebuilds the list before the next Update.
    /// </summary>
    public void SetScoreBeat(string strFriendId, string strChallengeId)
    {
        foreach (var friend in m_friends)
        {
            if (friend.strUID == strFriendId)
            {
                friend.strScoreBeatChallengeId = strChallengeId;
            }
        }
    }

    [Conditional("DEBUG_LOCAL_SCORE_BEAT_NOTIFICATION_DISPLAY")]
    private void Conditional_DebugLocalScoreBeatNotificationDisplay()
    {
    }

    private List<BackEndFriend> m_friends = new List<BackEndFriend>();

    System.DateTime m_nextFriendsListRefresh;
    System.DateTime m_nextAvatarCheck;
    System.DateTime m_nextAvatarRecievedCheck;
    System.TimeSpan m_avatarRecieveInterval = new System.TimeSpan(0, 0, 2); // 2 seconds.

    /// <summary>
    /// Set by GetAvatarPics when any entry still lacks a real avatar; it gates both avatar timers
    /// in Update.
    /// </summary>
    bool m_isAwaitingAvatars = false;

    bool m_refreshExternalFriends = false;
    bool m_refreshRequested = false;

}; // class
