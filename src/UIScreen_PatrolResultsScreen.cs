/*
 * Builds the end-of-patrol results screen from the current ScoreData results. Enter fills in the
 * rank title, image and buddy dialog, the time, health and accuracy bonuses, the XP split and the
 * currency rewards, then stops the game music. Enter also queues the salvaged-ore multiplier
 * steps. After a 1.5 s unscaled delay, Process plays those steps one at a time, scaling the
 * multiplier icon and the salvaged total along a curve. Once the queue is empty, Process can show
 * the rating dialog one time.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_PatrolResultsScreen : UIScreen
{
    private const string c_SuccessMusicID = "CM_Triumph";

    private const float c_TimeToFadeOutGameMusic = 1.0f;

    /// <summary>
    /// Its int value indexes the two five-entry string-ID arrays and the rank sprite arrays, so
    /// every array needs an entry for each rank that can be reached.
    /// </summary>
    private PatrolRank m_achievedPatrolRank;

    [SerializeField]
    private DrateLinStringID m_performanceDialog;

    [SerializeField]
    private Color[] m_timeBonusColors;

    [SerializeField]
    private DrateLinMeshPro m_timeBonusValue;

    [SerializeField]
    private DrateLinMeshPro m_healthBonusValue;

    [SerializeField]
    private DrateLinMeshPro m_killBonusValue;

    [SerializeField]
    private DrateLinMeshPro m_xpEarnedLabel;

    [SerializeField]
    private DrateLinMeshPro m_killsXpEarnedLabel;

    [SerializeField]
    private DrateLinMeshPro m_missionXpEarnedLabel;

    [SerializeField]
    private DrateLinMeshPro m_softCurrencyRewards;

    [SerializeField]
    private DrateLinMeshPro m_softCurrencySalvagedRewards;

    [SerializeField]
    private DrateLinStringID m_rankTitle;
    [SerializeField]
    private UnityEngine.UI.Image m_rankImage;
    [SerializeField]
    private Sprite[] m_rankImageList;

    [SerializeField]
    private Transform m_multiplierImgTransform;

    [SerializeField]
    private Sprite m_consumableCurrencyBoost;

    [SerializeField]
    private Sprite[] m_rankOreMultImg;

    /// <summary>
    /// Evaluated at the seconds into the current multiplier step, from 0 to just past 2, to scale
    /// the multiplier icon and the salvaged total together.
    /// </summary>
    [SerializeField]
    private AnimationCurve m_multiplierAnimCurve;

    private float m_patrolRewardMultiplierAnimTimer = 0.0f;
    /// <summary>
    /// Salvaged total currently on screen; it starts at the pre-multiplier amount and changes as
    /// each queued step is applied.
    /// </summary>
    private int m_CurrentAmountOfSalvagedSoftCurrency;
    string[] m_rankNameList =
    {
        "STR_RANK_1",
        "STR_RANK_2",
        "STR_RANK_3",
        "STR_RANK_4",
        "STR_RANK_5"
    };

    string[] m_rankBuddyDialog =
    {
        "STR_RANK_1_DIALOG",
        "STR_RANK_2_DIALOG",
        "STR_RANK_3_DIALOG",
        "STR_RANK_4_DIALOG",
        "STR_RANK_5_DIALOG"
    };

    /// <summary>
    /// Multiplier steps queued in Enter; the head is the one being animated.
    /// </summary>
    List<PatrolMultiplierRewardAnimData> m_patrolRewardMultiplierDataList = new List<PatrolMultiplierRewardAnimData>();

    float m_delayBeforeShowingRewardMultAnims = 1.5f;


    ScoreDataResults m_results;

    public override void Enter()
    {
        base.Enter();

        // Kept for Process, which later reads and clears the review-dialog flag on it.
        m_results = ScoreData.GetInstance().GetResults();
        m_achievedPatrolRank = m_results.m_patrolRank;

        m_performanceDialog.StringID = m_rankBuddyDialog[(int)m_achievedPatrolRank];
        m_performanceDialog.RefreshTextFromStringID();

        m_timeBonusValue.text = ScoreData.FormatTimeString(m_results.m_timeElapsed) + "s";

        m_timeBonusValue.color = GetTimeBonusColor(m_results.m_patrolTimeBonusPercentage);

        string percentFormat = GameText.Get("STR_VALUE_PERCENTAGE_1DP");

        m_healthBonusValue.text = string.Format(percentFormat, m_results.m_healthBonusPercentage * 100.0f);
        // Accuracy is kills over kills plus misses; for example, 3 kills and 1 miss give 0.75,
        // passed as 75 to the one-decimal percent format.
        m_killBonusValue.text = string.Format(percentFormat, ((float)m_results.m_numKills / (float)(m_results.m_numKills + m_results.m_numMisses)) * 100.0f);

        ScoreDataResults results = ScoreData.GetInstance().GetResults();

        int xpFromMission = results.m_xpFromMission;
        int xpFromEnd = ScoreData.GetInstance().GetResults().m_xpEarned;
        // Kill XP is the end total minus the mission part; for example, 500 total and 350 mission
        // leave 150.
        int xpFromKills = xpFromEnd - xpFromMission;

        m_missionXpEarnedLabel.text = string.Format(GameText.Get("STR_XPVALUE"), xpFromMission);
        m_killsXpEarnedLabel.text = string.Format(GameText.Get("STR_XPVALUE"), xpFromKills);
        m_xpEarnedLabel.text = string.Format(GameText.Get("STR_XPVALUE"), xpFromEnd);

        m_softCurrencyRewards.text = GameText.GetCurrencyString(ECurrencyType.Soft, m_results.m_softCurrencyReward);
        // This call also fills the multiplier queue, so the label shows the pre-multiplier amount
        // until Process plays the steps.
        m_CurrentAmountOfSalvagedSoftCurrency = GetInitialSalvageOreAmount(m_results, m_achievedPatrolRank);
        RefreshAmountOfSavlagedSoftCurency();

        m_rankTitle.StringID = m_rankNameList[(int)m_achievedPatrolRank];
        m_rankTitle.RefreshTextFromStringID();
        m_rankImage.sprite = m_rankImageList[(int)m_achievedPatrolRank];

        PTMusic.GetInstance().StopCurrentMusic(0.1f);

        PTAudio.GetInstance().Play("MissionSuccess", this.transform.position, false);
    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        if (m_eScreenState == PTUIScreenState.Active)
        {
            UICurrencyBar.GetInstance().LockDisplay(false, false, false);
        }

        // The branches are exclusive: the delay runs out first, the steps then play until the
        // queue empties, and only after that is the rating dialog offered; clearing the flag stops
        // it from showing again.
        if (m_delayBeforeShowingRewardMultAnims <= 0.0f &&
            m_patrolRewardMultiplierDataList.Count > 0)
        {
            UpdateSalvagedOreMultiplierAnims();
        }
        else if (m_delayBeforeShowingRewardMultAnims > 0.0f)
        {
            m_delayBeforeShowingRewardMultAnims -= Time.unscaledDeltaTime;
        }
        else if (m_results.m_showReviewGameDialog)
        {
            PTRating.ShowRatingDialog(1.0f);
            m_results.m_showReviewGameDialog = false;
        }
    }

    public void ContinueButtonPressed()
    {
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        PTMusic.GetInstance().PlayMusic("CM_Briefing", true, 0.00001f, 1f, 0.0f, true);
        OnExitScreen();
    }

    public void OnExitScreen()
    {
        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    /// <summary>
    /// Returns the pre-animation amount: the base, times the rank multiplier only for ranks up to
    /// Rank3. Higher ranks and a VIP/consumable multiplier other than 1 become queued steps
    /// instead, with the consumable one first. For example, base 100 at a higher rank with a 1.5
    /// consumable multiplier returns 100 and queues two steps.
    /// </summary>
    private int GetInitialSalvageOreAmount(ScoreDataResults m_results, PatrolRank m_achievedPatrolRank)
    {
        float salvagedAmount = 0.0f;

        salvagedAmount = m_results.m_softCurrencySalvagedBaseAmount;
        if (m_achievedPatrolRank <= PatrolRank.Rank3)
        {
            salvagedAmount *= m_results.m_softCurrencySalvagedRankMultiplier;
        }

        if (m_results.m_softCurrencySalvagedVIPAndConsumableMultiplier != 1.0f)
        {
            PatrolMultiplierRewardAnimData data = new PatrolMultiplierRewardAnimData();

            data.rewardTypeImg  = m_consumableCurrencyBoost;
            data.multiplier     = m_results.m_softCurrencySalvagedVIPAndConsumableMultiplier;
            m_patrolRewardMultiplierDataList.Add(data);
        }


        if(m_achievedPatrolRank > PatrolRank.Rank3)
        {
            PatrolMultiplierRewardAnimData data = new PatrolMultiplierRewardAnimData();

            data.rewardTypeImg = m_rankOreMultImg[(int)m_achievedPatrolRank];
            data.multiplier = m_results.m_softCurrencySalvagedRankMultiplier;
            m_patrolRewardMultiplierDataList.Add(data);
        }

        return PTMath.RoundToNiceFriendlyInt(salvagedAmount);
    }


    /// <summary>
    /// Each step lasts just over 2 s before it is dropped; when none remain, the icon is hidden and
    /// the total's scale is reset. A new head is applied once, guarded by its applied flag. Earlier
    /// steps multiply the shown total, but the last step sets it to the results' final salvaged
    /// value, so the display ends on that figure whatever the rounding. For example, 100 with steps
    /// 1.5 then 2 shows about 150, then the final value.
    /// </summary>
    private void UpdateSalvagedOreMultiplierAnims()
    {
        if(m_patrolRewardMultiplierAnimTimer > 2.0f)
        {
            m_patrolRewardMultiplierAnimTimer = 0.0f;
            m_patrolRewardMultiplierDataList.RemoveAt(0);
            if(m_patrolRewardMultiplierDataList.Count <= 0)
            {
                SetupPatrolRewardMultiplierImg(null);
                m_softCurrencySalvagedRewards.transform.localScale = Vector3.one;
                return;
            }
        }

        if (!m_patrolRewardMultiplierDataList[0].applied)
        {
            SetupPatrolRewardMultiplierImg(m_patrolRewardMultiplierDataList[0].rewardTypeImg);
            m_patrolRewardMultiplierDataList[0].applied = true;
            if(m_patrolRewardMultiplierDataList.Count > 1)
            {
                m_CurrentAmountOfSalvagedSoftCurrency = PTMath.RoundToNiceFriendlyInt(m_CurrentAmountOfSalvagedSoftCurrency * m_patrolRewardMultiplierDataList[0].multiplier);
            }
            else
            {
                m_CurrentAmountOfSalvagedSoftCurrency =  m_results.m_softCurrencySalvaged;
            }

            RefreshAmountOfSavlagedSoftCurency();
        }
        m_patrolRewardMultiplierAnimTimer += Time.unscaledDeltaTime;
        m_multiplierImgTransform.localScale = Vector3.one * m_multiplierAnimCurve.Evaluate(m_patrolRewardMultiplierAnimTimer);
        m_softCurrencySalvagedRewards.transform.localScale = Vector3.one * m_multiplierAnimCurve.Evaluate(m_patrolRewardMultiplierAnimTimer);
    }

    private void SetupPatrolRewardMultiplierImg(Sprite rewardTypeSprite)
    {

        if(null == rewardTypeSprite)
        {
            m_multiplierImgTransform.gameObject.SetActive(false);
        }
        else
        {
            m_multiplierImgTransform.gameObject.SetActive(true);
            m_multiplierImgTransform.GetComponent<UnityEngine.UI.Image>().sprite = rewardTypeSprite;
        }
    }

    private void RefreshAmountOfSavlagedSoftCurency()
    {
        m_softCurrencySalvagedRewards.text = GameText.GetCurrencyString(ECurrencyType.Soft, m_CurrentAmountOfSalvagedSoftCurrency);
    }

    /// <summary>
    /// Walks the configured thresholds from index 4 down to 1, so the list needs at least five
    /// entries and the colour array three. Below index 4 or 3 gives colour 2, below index 2 gives
    /// colour 1, otherwise colour 0. For example, thresholds 0.8, 0.6, 0.4, 0.2 at indices 1 to 4
    /// and a value of 0.5 give colour 1.
    /// </summary>
    private Color GetTimeBonusColor(float patrolTimeBonusPercentage)
    {
        List<float> timeDiffPercs = CoreValues.Get().Patrols.BonusTimeDiffPercentage;

        Color col = m_timeBonusColors[0];

        if (patrolTimeBonusPercentage < timeDiffPercs[4])
        {
            col = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < timeDiffPercs[3])
        {
            col = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < timeDiffPercs[2])
        {
            col = m_timeBonusColors[1];
        }
        else if (patrolTimeBonusPercentage < timeDiffPercs[1])
        {
            col = m_timeBonusColors[0];
        }
        else
        {
            col = m_timeBonusColors[0];
        }
        return col;
    }

}

/// <summary>
/// One queued multiplier step; applied marks that its icon and amount change have already been
/// shown.
/// </summary>
class PatrolMultiplierRewardAnimData
{
    public Sprite rewardTypeImg = null;
    public float multiplier = 1.0f;
    public bool applied = false;
}
