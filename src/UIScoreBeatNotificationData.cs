/*
 * Holds what a score-beat notification needs until it is shown: the friend, an optional level name
 * and a challenge id. SetUpNotification picks the SetUp overload on the notification by whether a
 * level name was given.
 */
using UnityEngine;



public class UIScoreBeatNotificationData : PTUINotificationData
{
    private bool m_hasSubTitle;
    private string m_strLevelYouBeatThemOn;
    private string m_strLevelChallengeId;

    private BackEndFriend m_friend;

    public UIScoreBeatNotificationData(PTUINotification notification, BackEndFriend friend, string strLevelYouBeatThemOn, string strLevelChallengeId) : base(notification)
    {
        m_strLevelYouBeatThemOn = strLevelYouBeatThemOn;
        m_strLevelChallengeId = strLevelChallengeId;
        m_friend = friend;
        // A null level name selects the periodic overload, which receives the challenge id as its
        // localisation id.
        m_hasSubTitle = (strLevelYouBeatThemOn != null);
    }

    public override void SetUpNotification()
    {
        UIScoreBeatNotification scoreNotification = GetNotification() as UIScoreBeatNotification;

        if (m_hasSubTitle)
        {
            scoreNotification.SetUp(m_strLevelYouBeatThemOn, m_strLevelChallengeId, m_friend);
        }
        else
        {
            scoreNotification.SetUp(m_strLevelChallengeId, m_friend);
        }
    }
}
