/*
 * Fills a notification telling the player they beat a friend's score. There are two setup paths: a
 * level-and-challenge variant and a periodic-challenge variant. Both set the friend's name and the
 * formatted subtitle, and both show either the friend's avatar or a clamped level number when
 * there is no avatar. Only the level variant sets the challenge icon. It picks the icon by
 * matching the suffix after the last underscore of the challenge id against the serialized mapper
 * table.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIScoreBeatNotification : UINotification
{
    /// <summary>
    /// Serialized pair that links a challenge suffix to its icon. The first array entry doubles as
    /// the fallback icon.
    /// </summary>
    [Serializable]
    public struct ChallengeIconMapper
    {
        public string ChallengeId;
        public Sprite Icon;
    };

    [SerializeField] private Text m_YouBeatNameText;
    [SerializeField] private TextMeshProUGUI m_OnLevelText;
    [SerializeField] private GameObject m_FriendLevel;
    [SerializeField] private TextMeshProUGUI m_FriendLevelNumber;
    [SerializeField] private Image m_ChallengeIcon;
    [SerializeField] private RawImage m_FriendPic;
    [SerializeField] public ChallengeIconMapper[] m_ChallengeIcons;

    public void SetUp(string strLevelNameId, string strLevelChallengeId, BackEndFriend friend)
    {
        string strTotalSubTitle = GameText.Get("STR_SCOREBEAT_ONLEVEL0_CHALLENGEID1");
        string strLevelName = GameText.Get(strLevelNameId);
        string strChallengeName = GameText.Get(strLevelChallengeId);

        m_YouBeatNameText.text = friend.GetSocialName();
        // The subtitle template receives the level name as {0} and the challenge name as {1}.
        m_OnLevelText.text = string.Format(strTotalSubTitle, strLevelName, strChallengeName);
        m_ChallengeIcon.gameObject.SetActive(true);
        m_ChallengeIcon.sprite = GetSpriteForChallenge(strLevelChallengeId);
        m_ChallengeIcon.enabled = true;

        if (friend.texAvatar != null)
        {
            m_FriendLevel.gameObject.SetActive(false);
            m_FriendPic.gameObject.SetActive(true);
            m_FriendPic.texture = friend.texAvatar;
        }
        else
        {
            m_FriendLevel.gameObject.SetActive(true);
            m_FriendPic.gameObject.SetActive(false);
            m_FriendPic.texture = null;
            // A level outside the range is clamped to between 1 and the player level cap before it
            // is shown.
            m_FriendLevelNumber.text = Mathf.Clamp(friend.iLevel, 1, GameDataLevelling.GetPlayerLevelCap()).ToString();
        }
    }

    /// <summary>
    /// This variant leaves the challenge icon in whatever state an earlier SetUp left it.
    /// </summary>
    public void SetUp(string strPeriodicChallengeLocID, BackEndFriend friend)
    {
        string strTotalSubTitle = GameText.Get("STR_SCOREBEAT_ONPERIODIC_CHALLENGEID0");
        string strChallengeName = GameText.Get(strPeriodicChallengeLocID);

        m_YouBeatNameText.text = friend.GetSocialName();
        m_OnLevelText.text = string.Format(strTotalSubTitle, strChallengeName); ;

        if (friend.texAvatar != null)
        {
            m_FriendLevel.gameObject.SetActive(false);
            m_FriendPic.gameObject.SetActive(true);
            m_FriendPic.texture = friend.texAvatar;
        }
        else
        {
            m_FriendLevel.gameObject.SetActive(true);
            m_FriendPic.gameObject.SetActive(false);
            m_FriendPic.texture = null;
            m_FriendLevelNumber.text = Mathf.Clamp(friend.iLevel, 1, GameDataLevelling.GetPlayerLevelCap()).ToString();
        }
    }

    /// <summary>
    /// The fallback reads m_ChallengeIcons[0], so the array must have at least one entry. For
    /// example, "ID_3" splits at index 2 into the suffix "3". "ID_" has nothing after the
    /// separator, and a string with no underscore fails the check, so both keep the fallback.
    /// </summary>
    private Sprite GetSpriteForChallenge(string strLevelChallengeId)
    {
        Sprite pickedIcon = m_ChallengeIcons[0].Icon;
        const char separator = '_';

        int lastSeperator = strLevelChallengeId.LastIndexOf(separator);

        //This variable indicates the offset we should add when parsing the challenge number
        int conversionStringOffset = lastSeperator + 1;

        //Check for validation
        if (lastSeperator != -1 && strLevelChallengeId.Length > conversionStringOffset)
        {
            string sequenceNumber = strLevelChallengeId.Substring(conversionStringOffset);

            //We don't need the performance overhead of the Dictionary if we have no more than 10 elements
            foreach (ChallengeIconMapper mapper in m_ChallengeIcons)
            {
                // Only the mapper id is upper-cased; the suffix is compared as given, so a
                // lower-case suffix never matches.
                if (sequenceNumber == mapper.ChallengeId.ToUpper())
                {
                    pickedIcon = mapper.Icon;
                    break;
                }
            }
        }

        return pickedIcon;
    }
}
