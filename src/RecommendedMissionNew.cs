/*
 * Recommends the next unplayed main-story mission using its first challenge. It switches to a
 * chapter-unlock layout when the chapter after that mission is waiting to play its unlock
 * animation. Refresh runs the base fill, then sets the active root, the title, the highlight flag
 * and the pending-unlock state. CalculatePriority, GoToCorrectMapScreen and GetAnalyticsName all
 * read that state, so they depend on Refresh having run first.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedMissionNew : RecommendedMissionBase
{
    private const string STR_TITLE_REC_MISSSION = "STR_RA_CAMPAIGN_TITLE"; // Mission n.m: [a-long-mission-name]
    private const string STR_TITLE_CHAP_UNLOCK  = "STR_CAMPAIGNMAP_PIZZAZZ_CHAPTER_UNLOCKED";

    [SerializeField] private DrateLinMeshPro m_activityTitle;
    [SerializeField] private GameObject m_newMissionRoot;
    [SerializeField] private GameObject m_chapterUnlockRoot;
    [SerializeField] private DrateLinMeshPro m_chapterNameText;

    /// <summary>
    /// Set by Refresh and read by the priority, navigation and analytics methods.
    /// </summary>
    protected bool m_chapterUnlockPending;
    protected int m_chapterUnlockNumber;

    [Header("Priority Override")]
    [SerializeField] private int m_newChapterPriority           = 20;

    //----------------------------------------------------------------------------

    public RecommendedMissionNew() { }

    //----------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();
    }

    //----------------------------------------------------------------------------

    public override void Refresh()
    {
        base.Refresh();

        if (m_selectedMission != null)
        {
            GameData gd = GameData.GetInstance();
            // The chapter checked is the one after the selected mission's chapter. When no such
            // chapter exists, chap is null and the new mission layout is shown with no pending unlock.
            int chapterToUnlock = gd.GetChapterFromLevel(m_selectedMissionID) + 1;
            GameDataChapter chap = gd.GetChapter(chapterToUnlock);

            if (chap != null)
            {
                bool isChapterUnlockPending = chap.GetNeedToPlayUnlockAnim();
                m_chapterUnlockRoot.SetActive(isChapterUnlockPending);
                m_newMissionRoot.SetActive(!isChapterUnlockPending);

                if (isChapterUnlockPending)
                {
                    m_activityTitle.text = GameText.Get(STR_TITLE_CHAP_UNLOCK);
                    // The chapter name key is built from the chapter number, so chapter 4 reads
                    // "STR_CHAPTER_TITLE_4".
                    m_chapterNameText.text = GameText.Get(string.Format("STR_CHAPTER_TITLE_{0}", chapterToUnlock.ToString()));
                }
                else
                {
                    m_activityTitle.text = GameText.Get(STR_TITLE_REC_MISSSION);
                }

                m_chapterUnlockPending = isChapterUnlockPending;
                // The chapter number is kept for the analytics name.
                m_chapterUnlockNumber = chapterToUnlock;
            }
            else
            {
                m_chapterUnlockRoot.SetActive(false);
                m_newMissionRoot.SetActive(true);
                m_activityTitle.text = GameText.Get(STR_TITLE_REC_MISSSION);
                m_chapterUnlockPending = false;
            }
        }

        // The highlight mirrors the pending chapter-unlock flag.
        m_ShowHighlight = m_chapterUnlockPending;
    }

    //----------------------------------------------------------------------------

    public override void CalculatePriority()
    {
        if ( m_chapterUnlockPending )
        {
            // A pending chapter unlock uses m_newChapterPriority (20 by default) instead of the
            // standard priority.
            m_CurrentPriority = m_newChapterPriority;
        }
        else
        {
            m_CurrentPriority = m_StandardPriority;
        }
    }

    //----------------------------------------------------------------------------

    protected override bool GetMission(out GameDataLevel outLevel, out int outLevelIndex, out GameDataChallenge outChallenge)
    {
        GameData gameData = GameData.GetInstance();

        outLevel = null;
        outLevelIndex = -1;
        outChallenge = null;

        // Main story next unplayed...
        int levelIndex = gameData.SuggestUnplayedMissionIndex();
        if ( levelIndex == -1 )
        {
            return false;
        }
        GameDataLevel nextLevel = gameData.GetLevel(levelIndex);
        if ( nextLevel == null )
        {
            return false;
        }
        GameDataChallenge challenge = nextLevel.GetChallenge(0);
        if ( challenge == null )
        {
            return false;
        }

        outLevelIndex = levelIndex;
        outLevel = nextLevel;
        outChallenge = challenge;
        return true;
    }

    //----------------------------------------------------------------------------

    protected override void GoToCorrectMapScreen()
    {
        if (m_chapterUnlockPending)
        {
            // With an unlock pending, the map itself opens rather than the mission details.
            PTUIScreenManager.ActivateScreen("CampaignMap", PTUIScreenActivate.Normal, false);
        }
        else
        {
            UIScreen_CampaignMap.GoToMissionDetails(m_selectedMissionID);
        }
    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        // Produces, for example, "Campaign(ChapterUnlocked:4)" or "Campaign(NewMission:<level
        // ID>)". The second form reads m_selectedMission, which is only set after a successful
        // Refresh.
        return    "Campaign"
                + (m_chapterUnlockPending ? "(ChapterUnlocked:"+m_chapterUnlockNumber.ToString()+")" : "(NewMission:"+m_selectedMission.GetID()+")");
    }
}
