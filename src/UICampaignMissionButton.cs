/*
 * A map button for one campaign or patrol mission, which draws its state from the level data it
 * looks up by ID. SetUp reads the level and decides whether a full rebuild is needed, which
 * happens when the ID or the unlocked state changes. Refresh then lays out the connecting line,
 * fills in the campaign or patrol view, and advances the padlock unlock animation on each call
 * while it runs. The map sets the order of the unlock animation: the button reports a pending
 * unlock, and AllowUnlockAnimToBePlayed lets the next Refresh start it. SelectThisMission sends
 * clicks to the mission details screen, a special mission dialog, the VIP screen or the patrol
 * rescan dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UICampaignMissionButton : UICampaignMapComponent
{
    /// <summary>
    /// Shifts one RectTransform between its stored position and that position plus an offset. The
    /// flag makes repeated Move or Reset calls idempotent, so calling Move on every Refresh never
    /// adds the offset more than once.
    /// </summary>
    [System.Serializable]
    public class GameObjectPosToggler
    {
        public Vector2 m_originalPos = Vector3.zero;
        public Vector2 m_nudgeOffset = Vector3.zero;
        public RectTransform m_transform = null;

        private bool m_isToggled = false;

        /// <summary>
        /// Moves only from the reset state, to m_originalPos + m_nudgeOffset; a null transform
        /// leaves the flag unchanged.
        /// </summary>
        public void Move() 
        {
            if (!m_isToggled && m_transform != null)
            {
                m_transform.anchoredPosition = m_originalPos + m_nudgeOffset;
                m_isToggled = true;
            }
        }

        /// <summary>
        /// Returns to m_originalPos only if Move actually ran before, so calling Reset on an
        /// untoggled element does not snap it to a possibly stale stored position.
        /// </summary>
        public void Reset()
        {
            if (m_isToggled && m_transform != null)
            {
                m_transform.anchoredPosition = m_originalPos;
                m_isToggled = false;
            }
        }
    }

    [SerializeField] protected GameObject m_standardMissionRoot = null;
    [SerializeField] protected GameObject m_patrolMissionRoot = null;

    [SerializeField] protected GameObject m_patrolLockedGroup = null;
    [SerializeField] protected GameObject m_patrolUnlockedGroup = null;
    [SerializeField] protected DrateLinMeshPro m_patrolTitle = null;
    [SerializeField] protected DrateLinMeshPro m_patrolSubtitle = null;
    [SerializeField] protected DrateLinMeshPro m_patrolLockedMsg = null;
    [SerializeField] protected DrateLinMeshPro m_patrolTimer = null;
    [SerializeField] protected DrateLinMeshPro m_patrolScanNow = null;

    [SerializeField] protected UINavButton m_button = null;

    [SerializeField] protected string m_missionID = null;

    [SerializeField] protected DrateLinMeshPro m_missionTitle = null;

    [SerializeField] protected GameObject m_newIndicatorPatrol = null;
    [SerializeField] protected GameObject m_newIndicatorCampaign = null;

    [SerializeField] protected bool m_isPatrolMission = false;

    /// <summary>
    /// Elements nudged aside while the "new" indicator is shown and put back when it is hidden.
    /// </summary>
    [SerializeField] protected GameObjectPosToggler[] m_thingsThatMoveWhenNew = null;

    [SerializeField] protected PTTweenerExtended m_primaryTweener = null;

    [SerializeField] private DrateLinMeshPro m_rewardCountLabel = null;

    [SerializeField] private UnityEngine.UI.Image m_crateIcon = null;
    [SerializeField] private UnityEngine.UI.Image m_starsIcon = null;
    [SerializeField] private UnityEngine.UI.Image m_lockedIcon = null;

    [SerializeField] private GameObject m_challengeIconRoot = null;

    [SerializeField] private Color m_notClearedColor = Color.black;
    [SerializeField] private Color m_clearedColor = Color.black;
    [SerializeField] private Color m_3starColor = Color.yellow;

    [SerializeField] private MissionIcons m_missionIcons = null;

    [SerializeField] private GameObject m_startDot = null;
    [SerializeField] private float m_dotSpinSpeed = 25;

    /// <summary>
    /// Index of m_missionID in the game data; -1 means the ID was not found and the button shows
    /// "Mission not found!" and ignores clicks.
    /// </summary>
    protected int m_missionIndex = 0;

    /// <summary>
    /// Offset of the label from the mission point, in units of 64 layout pixels; its x sign and y
    /// sign choose the mirroring of the connecting line.
    /// </summary>
    protected Vector2 m_labelOffset = Vector2.zero;

    [SerializeField] private GameObject[] m_lineRoots = null;
    [SerializeField] private RectTransform[] m_lineScaleables = null;
    [SerializeField] private GameObject[] m_attachPoints = null;

    /// <summary>
    /// Copied from the level on each SetUp. The patrol setup clears it while recharging or locked,
    /// so the "new" indicator stays hidden in those states.
    /// </summary>
    private bool m_hasNewlyUnlockedChallenge = false;

    /// <summary>
    /// Button widths for the collapsed padlock-only look and the full panel; the unlock animation
    /// interpolates between them.
    /// </summary>
    private const float kWidthWhenLocked = 140.0f;
    private const float kWidthWhenUnlocked = 360.0f;

    private void Awake()
    {
        m_cachedRectTrans = GetComponent<RectTransform>();
        // The index must be resolved before SetUp, which fetches the level by this index.
        m_missionIndex = GameData.GetInstance().GetLevelIndexByID(m_missionID);

        SetUp(false);

        // Gives each button's start dot a random initial angle between 0 and 360 degrees so
        // neighbouring dots don't spin in step.
        m_startDot.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0, kWidthWhenUnlocked));
    }

    private void SetupConnectingLine()
    {
        // A horizontal offset under one unit counts as vertical-only and uses line root 1; any
        // larger offset uses the bent line at root 0. All other roots are deactivated.
        bool isStraightLine = Mathf.Abs(m_labelOffset.x) < 1;

        int lineRootIndex = isStraightLine ? 1 : 0;

        for (int i = 0; i < m_lineRoots.Length; ++i)
        {
            m_lineRoots[i].SetActive(lineRootIndex == i);
        }

        // Negative offsets mirror the line and its attach point on that axis, so one authored
        // shape covers all four quadrants.
        Vector3 lineScale = Vector3.one;
        if (m_labelOffset.x < 0)
        {
            lineScale.x = -1.0f;
        }

        if (m_labelOffset.y < 0)
        {
            lineScale.y = -1.0f;
        }

        m_lineRoots[lineRootIndex].transform.localScale = lineScale;
        m_attachPoints[lineRootIndex].transform.localScale = lineScale;

        // Lengths use absolute offsets clamped to at least one unit, then scaled by 64. For
        // example, offset (-2.5, 0.5) gives root 0, scale (-1, 1, 1), height 1*64 = 64 and width
        // 2.5*64 = 160.
        float horizOffset = Mathf.Abs(m_labelOffset.x);
        float vertOffset = Mathf.Abs(m_labelOffset.y);
        if (vertOffset < 1.0f)
        {
            vertOffset = 1.0f;
        }

        if (horizOffset < 1.0f)
        {
            horizOffset = 1.0f;
        }

        Vector2 scaleableSizeDelta = m_lineScaleables[lineRootIndex].sizeDelta;
        scaleableSizeDelta.y = vertOffset * 64.0f;
        // A straight line keeps its authored width and only stretches vertically.
        if (isStraightLine == false)
        {
            scaleableSizeDelta.x = horizOffset * 64.0f;
        }
        m_lineScaleables[lineRootIndex].sizeDelta = scaleableSizeDelta;

        // Reparenting with worldPosStays false and then zeroing the anchored position puts the
        // button exactly on the end of the chosen line.
        m_button.transform.SetParent(m_attachPoints[lineRootIndex].transform, false /*worldPosStays*/);
        m_button.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
    }

    public override void SetUp(bool fullRefresh = false)
    {
        m_level = GameData.GetInstance().GetLevel(m_missionIndex);

        // Either a new ID or a change in unlocked state forces a full rebuild; otherwise Refresh
        // only updates counters, timers and the animation.
        if (m_missionID != m_currentMissionID)	//new mission button is being displayed
        {
            m_currentMissionID = m_missionID;
            fullRefresh = true;
        }

        bool unlocked = m_level.GetUnlocked();
        m_hasNewlyUnlockedChallenge = m_level.HasANewlyUnlockedChallenge();

        bool isPatrolMission = m_level.GetChallenge(0).IsPatrol();

        // Only unlocked campaign missions whose first challenge has no stars yet are highlighted.
        m_highlight = unlocked && !isPatrolMission && (m_level.GetChallenge(0).GetBestStars() == 0);

        if (unlocked != m_unlocked)
        {
            m_unlocked = unlocked;
            fullRefresh = true;
        }

        // The unlock-animation flag is only sampled on a full rebuild. If an animation is pending,
        // the title's CanvasGroup is hidden so the text appears only when the unlock plays.
        if (fullRefresh)
        {
            m_needToPlayUnlockAnim = m_level.GetNeedToPlayUnlockAnimOnMap();
            CanvasGroup canvasGroup = m_missionTitle.transform.parent.GetComponent<CanvasGroup>();
            if (m_needToPlayUnlockAnim == true)
            {
                canvasGroup.alpha = 0.0f;
            }
            else
            {
                canvasGroup.alpha = 1.0f;
            }
        }

        Refresh(fullRefresh);
    }

    public void Refresh(bool fullRefresh = false)
    {
        // Runs once per unlock. It needs the map's permission (AllowUnlockAnimToBePlayed) and a
        // pending animation captured in SetUp. It clears both flags and enters the in-progress
        // state that the block further down advances on later calls.
        if (m_allowedToPlayUnlockAnim == true && m_needToPlayUnlockAnim == true)
        {
            m_allowedToPlayUnlockAnim = false;
            m_needToPlayUnlockAnim = false;
            m_unlockingInProgress = true;

            // Swaps to the open-padlock sprite and fades it out over 0.75 seconds of unscaled time
            // while it flies off.
            m_lockedIcon.GetComponent<UnityEngine.UI.Image>().sprite = m_unlockedPadlockIcon;
            m_lockedIcon.CrossFadeAlpha(0.0f, 0.75f, true);

            // Remembered so the padlock's flight is computed from a fixed origin and can be
            // restored when the animation ends.
            m_initialPadlockPosition = m_lockedIcon.transform.position;

            // Marks the button unlocked locally before the setup calls below, so they build the
            // unlocked layout.
            m_unlocked = true;

            PTAudio.GetInstance().Play2D(kPadlockAudioID, 1.0f);

            // This branch uses the serialized m_isPatrolMission flag, while the branch below uses
            // IsPatrol() from the level's first challenge.
            if (m_isPatrolMission == true)
            {
                SetUpAsPatrolMission(m_level, fullRefresh);
                m_standardMissionRoot.SetActive(false);
                m_patrolMissionRoot.SetActive(true);
            }
            else
            {
                m_standardMissionRoot.SetActive(true);
                m_patrolMissionRoot.SetActive(false);

                // Restarts the title fade that reveals the text hidden by the CanvasGroup in
                // SetUp.
                PTTweenAlpha textAlphaTweener = m_missionTitle.transform.parent.GetComponent<PTTweenAlpha>();
                textAlphaTweener.enabled = true;
                textAlphaTweener.RestartWithDelay(true);

                SetUpAsCampaignMission(m_level, fullRefresh);
            }
        }

        // The line layout depends on m_labelOffset, so a new offset only appears after the next
        // full refresh.
        if (fullRefresh)
        {
            SetupConnectingLine();
        }

        if (m_missionIndex == -1)	//For the Future Mission
        {
            m_missionTitle.text = "Mission not found!";
            m_starsIcon.gameObject.SetActive(false);
            m_crateIcon.gameObject.SetActive(false);
            m_rewardCountLabel.gameObject.SetActive(false);
            m_lockedIcon.gameObject.SetActive(false);
        }
        else
        {
            bool isPatrolMission = m_level.GetChallenge(0).IsPatrol();
            m_specialMissionType = m_level.GetChallenge(0).GetSpecialMissionType();

            if (isPatrolMission)
            {
                SetUpAsPatrolMission(m_level, fullRefresh);
            }
            else
            {
                SetUpAsCampaignMission(m_level, fullRefresh);
            }


            m_button.SetHighlighted(m_highlight);

            // Width on a full rebuild: a pending unlock that has not started stays at the locked
            // width. With nothing pending, unlocked or patrol buttons get the full width and
            // locked campaign buttons stay narrow. While the unlock is in progress the width is
            // left to the animation below.
            if (fullRefresh == true)
            {
                m_button.gameObject.name = "MissionButton" + m_missionID;
                RectTransform buttonSizeTransform = m_button.gameObject.GetComponent<RectTransform>();
                Vector2 size = buttonSizeTransform.sizeDelta;
                if (m_needToPlayUnlockAnim == true && m_unlockingInProgress == false)
                {
                    size.x = kWidthWhenLocked;
                }
                else if (m_needToPlayUnlockAnim == false)
                {
                    if (m_unlocked || isPatrolMission)
                    {
                        size.x = kWidthWhenUnlocked;
                    }
                    else
                    {
                        size.x = kWidthWhenLocked;
                    }
                }

                buttonSizeTransform.sizeDelta = size;
            }


            // Advances the unlock animation by this frame's deltaTime on each Refresh call while
            // it runs. The timer doubles as the panel alpha, so the panel fades in over the
            // one-second kunlockAnimTime.
            if (m_unlockingInProgress == true)
            {
                // The padlock is hidden while the map screen is still moving.
                if (UIScreen_CampaignMap.GetInstance().ScreenIsSettled == false)
                {
                    m_lockedIcon.gameObject.SetActive(false);
                }

                RectTransform buttonSizeTransform = m_button.gameObject.GetComponent<RectTransform>();
                Vector2 size = buttonSizeTransform.sizeDelta;
                m_unlockingAnimTimer += Time.deltaTime;
                // Width follows the curve between 140 and 360. For example, a curve value of 0.5
                // gives 140 + 220 * 0.5 = 250.
                float widthOfButton = Mathf.Lerp(kWidthWhenLocked, kWidthWhenUnlocked, m_buttonPanelWidthCurve.Evaluate(m_unlockingAnimTimer));
                size.x = widthOfButton;
                buttonSizeTransform.sizeDelta = size;

                CanvasRenderer canvasRenderer = null;
                if (m_isPatrolMission == false)
                {
                    canvasRenderer = m_standardMissionRoot.GetComponent<CanvasRenderer>();
                }
                else
                {
                    canvasRenderer = m_patrolMissionRoot.GetComponent<CanvasRenderer>();
                }
                canvasRenderer.SetAlpha(m_unlockingAnimTimer);

                // The padlock rises by the curve value and drifts right 0.6 units per second of
                // animation, spinning 3 degrees on each call.
                m_lockedIcon.transform.position =
                    m_initialPadlockPosition +
                    Vector3.up * m_unlockingPadlockAnimCurve.Evaluate(m_unlockingAnimTimer) +
                    Vector3.right * m_distanceToPopLockOff * m_unlockingAnimTimer;
                m_lockedIcon.transform.Rotate(Vector3.forward * 3.0f);

                // The glow sound fires once, on the first call at or after 0.3 seconds, and the
                // flag keeps it from repeating.
                if (m_unlockingAnimTimer >= kGlowPlayTime && m_glowAudioPlayed == false)
                {
                    PTAudio.GetInstance().Play2D(kGlowAudioID, 1.0f);
                    m_glowAudioPlayed = true;
                }

                // On completion the padlock is hidden and its position and rotation are restored,
                // ready for reuse.
                if (m_unlockingAnimTimer >= kunlockAnimTime)
                {
                    m_unlockingInProgress = false;
                    m_glowAudioPlayed = false;
                    m_lockedIcon.gameObject.SetActive(false);
                    m_lockedIcon.transform.position = m_initialPadlockPosition;
                    m_lockedIcon.transform.rotation = Quaternion.identity;
                }
            }
        }

        // The "new" badge needs a newly unlocked challenge and either an interactable button or a
        // patrol mission. The patrol or campaign badge is chosen by the serialized flag, and the
        // togglers move or reset together with it.
        if (m_hasNewlyUnlockedChallenge && (m_button.IsInteractable() || m_isPatrolMission))
        {
            if (m_isPatrolMission)
            {
                m_newIndicatorPatrol.SetActive(true);
            }
            else
            {
                m_newIndicatorCampaign.SetActive(true);
            }

            foreach (GameObjectPosToggler togly in m_thingsThatMoveWhenNew)
            {
                togly.Move();
            }
        }
        else
        {
            if (m_isPatrolMission)
            {
                m_newIndicatorPatrol.SetActive(false);
            }
            else
            {
                m_newIndicatorCampaign.SetActive(false);
            }

            foreach (GameObjectPosToggler togly in m_thingsThatMoveWhenNew)
            {
                togly.Reset();
            }
        }

        // Staggers the entry tween by sibling order. For example, the third sibling (index 2)
        // starts after 0.4 seconds.
        m_primaryTweener.delay = transform.GetSiblingIndex() * 0.2f;
    }

    public bool IsWaitingToPlayUnlockAnim()
    {
        return m_needToPlayUnlockAnim;
    }

    public bool IsPlayingUnlockAnim()
    {
        return m_unlockingInProgress;
    }

    /// <summary>
    /// Called by the map when this button's unlock may play. Clearing the level's flag (with
    /// argument 0) keeps later full rebuilds from queueing the animation again, while the local
    /// pending flag still lets the next Refresh start it.
    /// </summary>
    public void AllowUnlockAnimToBePlayed()
    {
        m_allowedToPlayUnlockAnim = true;
        m_level.ClearNeedToPlayUnlockAnim(0);
    }

    /// <summary>
    /// Patrol buttons poll their patrol data every frame so it regenerates as soon as it reports
    /// that it needs to. The start dot spins at m_dotSpinSpeed degrees per second.
    /// </summary>
    private void Update()
    {
        if (m_isPatrolMission)
        {
            GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);
            GameDataPatrol levelPatrol = level.GetChallenge(0) as GameDataPatrol;
            if (levelPatrol.NeedsRefresh() == true)
            {
                levelPatrol.Refresh();
            }
        }

        m_startDot.transform.Rotate(Vector3.forward, Time.deltaTime * m_dotSpinSpeed);
    }

    /// <summary>
    /// The unlocked path rebuilds the title, padlock and reward icon on a full refresh, then
    /// updates the reward counter and challenge icons on every call. The locked path only collapses
    /// the button to the padlock on a full refresh.
    /// </summary>
    private void SetUpAsCampaignMission(GameDataLevel level, bool fullRefresh)
    {
        if (m_unlocked)
        {
            if (fullRefresh)
            {
                m_standardMissionRoot.SetActive(true);
                m_patrolMissionRoot.SetActive(false);

                // Overkill special missions use a short title from the text key made of the level
                // name plus "_SHORT".
                if (level.GetChallenge(0).GetSpecialMissionType() == SpecialMissionType.Overkill)
                {
                    m_missionTitle.text = GameText.Get(level.GetName() + "_SHORT");
                }
                else
                {
                    m_missionTitle.text = level.GetMissionTitle();
                }

                // While an unlock is pending but not yet started, the closed padlock stays visible
                // over the unlocked layout until the animation replaces it.
                if (m_needToPlayUnlockAnim == true && m_unlockingInProgress == false)
                {
                    m_lockedIcon.gameObject.SetActive(true);
                }
                else
                {
                    m_lockedIcon.gameObject.SetActive(false);
                }

                m_rewardCountLabel.gameObject.SetActive(true);
                // Standard missions count stars; any special mission type shows a crate counter
                // instead.
                if (m_specialMissionType == SpecialMissionType.None)
                {
                    m_starsIcon.gameObject.SetActive(true);
                    m_crateIcon.gameObject.SetActive(false);
                }
                else
                {
                    m_crateIcon.gameObject.SetActive(true);
                    m_starsIcon.gameObject.SetActive(false);
                }
            }

            List<GameDataChallenge> challenges = level.GetChallenges();

            // Each unlocked challenge adds 3 to the maximum and its best stars to the total;
            // locked challenges count for nothing. For example, two unlocked challenges with 3 and
            // 1 stars give 4 of 6 in the not-cleared color. If no challenge is unlocked, 0 equals
            // 0 and the label uses the 3-star color.
            if (m_specialMissionType == SpecialMissionType.None)
            {
                int maxStars = 0;
                int foundStars = 0;
                for (int i = 0; i < challenges.Count; ++i)
                {
                    GameDataChallenge challenge = challenges[i];
                    if (challenge.GetUnlocked())
                    {
                        foundStars += challenge.GetBestStars();
                        maxStars += 3;
                    }
                }

                m_rewardCountLabel.text = string.Format(GameText.Get("STR_FORMAT_INT_OF_INT"), foundStars, maxStars);
                m_rewardCountLabel.color = (foundStars == maxStars ? m_3starColor : m_notClearedColor);
            }
            else
            {
                // Special missions show 0 or 1 of 1, depending on whether the first challenge's
                // bonus item has been looted at least once.
                int maxBonusItemLooted = 1;
                int foundBonusItemLooted = 0;
                if (level.GetChallenge(0).GetBonusItemLootedCount() > 0)
                {
                    foundBonusItemLooted = 1;
                }
                m_rewardCountLabel.text = string.Format(GameText.Get("STR_FORMAT_INT_OF_INT"), foundBonusItemLooted, maxBonusItemLooted);
                m_rewardCountLabel.color = (foundBonusItemLooted == maxBonusItemLooted ? m_3starColor : m_notClearedColor);
            }

            //Figure out if the mission even has all implmented challenges
            if (GameDataUnlocking.GetLevelEnabled(m_missionIndex) == false)
            {
                m_missionTitle.text = level.GetMissionTitle() + " <#ff0000>(NOT IMPLEMENTED)";
            }

            m_missionTitle.gameObject.SetActive(true);

            m_challengeIconRoot.SetActive(true);
            // Icon slots are the children of the icon root, matched to challenges by index. Extra
            // slots are hidden, and sprites are reassigned only on a full refresh.
            for (int i = 0; i < m_challengeIconRoot.transform.childCount; ++i)
            {
                var unlockedIndicator = m_challengeIconRoot.transform.GetChild(i).GetComponent<Image>();
                if (i < challenges.Count)
                {
                    if (fullRefresh)
                    {
                        unlockedIndicator.sprite = m_missionIcons.GetSprite(challenges[i].GetID());
                    }

                    bool unlocked = challenges[i].GetUnlocked();

                    // SetActive is only called when the state differs, which avoids redundant
                    // activation work on every refresh.
                    if (unlockedIndicator.gameObject.activeSelf != unlocked)
                    {
                        unlockedIndicator.gameObject.SetActive(unlocked);
                    }

                    // One star gives the cleared color and three stars give the 3-star color; any
                    // other count, including 0 and 2, keeps the not-cleared color.
                    int stars = challenges[i].GetBestStars();
                    Color color = m_notClearedColor;
                    if (stars == 1)
                    {
                        color = m_clearedColor;
                    }

                    if (stars == 3)
                    {
                        color = m_3starColor;
                    }

                    unlockedIndicator.color = color;
                }
                else
                {
                    if (unlockedIndicator.gameObject.activeSelf)
                    {
                        unlockedIndicator.gameObject.SetActive(false);
                    }
                }
            }
        }
        else
        {
            if (fullRefresh)
            {
                m_standardMissionRoot.SetActive(true);
                m_patrolMissionRoot.SetActive(false);

                m_missionTitle.gameObject.SetActive(false);
                m_rewardCountLabel.gameObject.SetActive(false);
                m_starsIcon.gameObject.SetActive(false);
                m_crateIcon.gameObject.SetActive(false);
                m_lockedIcon.gameObject.SetActive(true);
                m_challengeIconRoot.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Patrol data is tied to this button's mission ID before anything else is read. An unlocked
    /// patrol shows either its threat level when recharged or a countdown with a rescan option; a
    /// locked patrol shows the reason it is locked.
    /// </summary>
    private void SetUpAsPatrolMission(GameDataLevel level, bool fullRefresh)
    {
        GameDataPatrol levelPatrol = level.GetChallenge(0) as GameDataPatrol;
        levelPatrol.SetMissionId(m_missionID);

        if (m_unlocked == true)
        {
            if (fullRefresh)
            {
                m_standardMissionRoot.SetActive(false);
                m_patrolMissionRoot.SetActive(true);

                m_patrolUnlockedGroup.SetActive(true);
                m_patrolLockedGroup.SetActive(false);
            }

            if (levelPatrol.HasRecharged())
            {
                // A recharged patrol may still need new data generated before its name and threat
                // are read.
                if (levelPatrol.NeedsRefresh())
                {
                    levelPatrol.Refresh();
                }

                string threat = levelPatrol.GetThreatString();
                string subtitle = string.Format(GameText.Get("STR_PATROL_THREAT_LEVEL"), GameText.Get(threat));

                m_patrolTitle.text = levelPatrol.GetObfuscatedName();
                m_patrolSubtitle.text = subtitle;

                m_patrolSubtitle.gameObject.SetActive(true);
                m_patrolTimer.gameObject.SetActive(false);
                m_patrolScanNow.gameObject.SetActive(false);
            }
            else
            {
                // Only the Hours, Minutes and Seconds components of the remaining time are passed
                // to the timer format.
                TimeSpan rechargeTimeRemaining = levelPatrol.GetRechargeTimeRemaining();
                string timerString = GameText.GetHoursMinsSecs(rechargeTimeRemaining.Hours,
                                                               rechargeTimeRemaining.Minutes,
                                                               rechargeTimeRemaining.Seconds);

                string title = GameText.Get("STR_FINDING_NEW_SECTOR");

                // The rescan price is cached here, and again on click, because Hurry and
                // PurchaseSuccessful read it later.
                m_hardCurrencyHurryCost = CoreValues.Get().Patrols.RechargeCost;

                m_patrolTitle.text = title;
                m_patrolTimer.text = timerString;
                m_patrolScanNow.text = string.Format(GameText.Get("STR_RESCAN_NOW_BTN"), string.Empty);

                m_hasNewlyUnlockedChallenge = false;

                m_patrolSubtitle.gameObject.SetActive(false);
                m_patrolTimer.gameObject.SetActive(true);
                m_patrolScanNow.gameObject.SetActive(true);
            }
        }
        else
        {
            if (fullRefresh)
            {
                m_standardMissionRoot.SetActive(false);
                m_patrolMissionRoot.SetActive(true);
                m_patrolUnlockedGroup.SetActive(false);
                m_patrolLockedGroup.SetActive(true);

                m_hasNewlyUnlockedChallenge = false;

                // Each lock reason has its own message; any other reason leaves the previous text
                // unchanged.
                if (levelPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel2)
                {
                    m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_VIP_UNLOCK_MSG_R2");
                }
                else if (levelPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel3)
                {
                    m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_VIP_UNLOCK_MSG");
                }
                else if (levelPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.CampaignProgression_1)
                {
                    m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_PROGRESSION_1_UNLOCK_MSG");
                }
                else if (levelPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.CampaignProgression_2)
                {
                    m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_PROGRESSION_2_UNLOCK_MSG");
                }
            }
        }
    }

    public void SelectThisMission()
    {
        if (m_missionIndex != -1)	//Don't open up "future mission" when user clicks on it
        {
            // A patrol can be entered only when it is unlocked and recharged, and in that case its
            // enemy level is set first. A VIP-locked patrol opens the VIP screen instead, and an
            // unlocked patrol that is still recharging opens the rescan dialog wired to Hurry and
            // FreeHurry. In these cases nothing else happens and no denied sound plays.
            bool selectMission = true;

            GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);
            if (level.GetChallenge(0).IsPatrol())
            {
                GameDataPatrol patrol = (GameDataPatrol)level.GetChallenge(0);
                if (m_unlocked && patrol.HasRecharged())
                {
                    patrol.SetAppropriateEnemyLevel();
                }
                else
                {
                    selectMission = false;

                    if (!m_unlocked)
                    {
                        if (patrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel2
                         || patrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel3)
                        {
                            UIActions.GetInstance().GoToScreen("VIP");
                        }
                    }
                    else if (!patrol.HasRecharged())
                    {
                        m_hardCurrencyHurryCost = CoreValues.Get().Patrols.RechargeCost;

                        UIDialog_PatrolRescan dialog = (UIDialog_PatrolRescan)PTUIDialogManager.GetListedDialog("UIDialog_PatrolRescan");
                        dialog.SetCurrency(ECurrencyType.Hard, m_hardCurrencyHurryCost);
                        dialog.SetOnPurchasePressed(Hurry);
                        dialog.SetOnVideoAdWatched(FreeHurry);

                        PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);
                    }
                }
            }

            if (selectMission)
            {
                // Standard missions set the current mission, focus the map camera on it and open
                // the details screen. Special missions skip that screen and go through the
                // integrity check to their own dialog, and only when high-spec special missions
                // are allowed; otherwise the click does nothing.
                if (m_unlocked)
                {
                    if (m_specialMissionType == SpecialMissionType.None)
                    {
                        UIActions_Missions.GetInstance().SetCurrentMission(m_missionIndex);
                        FrontEnd.GetInstance().GetMapElements().AssignFocusMission(m_missionIndex);
                        FrontEnd.GetInstance().GetMapElements().ModifyNextCameraPositionToPointAtMissionModel("FEScreen_MissionDetails");
                        UIActions.GetInstance().GoToScreen("MissionDetails");
                        PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
                    }
                    else
                    {
                        if (PerformanceManager.AllowHighSpecSpecialMissions() == true)
                        {
                            UIActions_Missions.GetInstance().SetCurrentMission(m_missionIndex);
                            FrontEnd.GetInstance().GetMapElements().AssignFocusMission(m_missionIndex);
                            UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
                            PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
                            BeginSpecialMission();
                        }
                    }
                }
                else
                {
                    // Only locked campaign missions reach this point; locked patrols were handled
                    // above.
                    PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Denied);
                }
            }
        }
    }

    /// <summary>
    /// The dialog opens from the integrity-check callback, so it appears only after the player data
    /// check passes.
    /// </summary>
    private void BeginSpecialMission()
    {
        GameData.GetInstance().GetPlayerData().DoIntegrityCheckForMissionStart(BeginSpecialMissionIntegrityOK);
    }

    /// <summary>
    /// Shows the special mission dialog for the first challenge. Its B button is bound to a new
    /// UnityEvent that enters the mission, replacing any earlier binding on the shared definition.
    /// </summary>
    public void BeginSpecialMissionIntegrityOK()
    {
        PTUIDialogBase dialog = PTUIDialogManager.GetListedDialog("UIDialog_SpecialMission");

        UIDialog_SpecialMission specialMissionPopup = dialog as UIDialog_SpecialMission;

        m_specialMissionDialogDefinition.SetDialog(specialMissionPopup);
        specialMissionPopup.SetUp(m_level.GetChallenge(0));

        UnityEngine.Events.UnityEvent buttonBPressedEvent = new UnityEngine.Events.UnityEvent();
        buttonBPressedEvent.AddListener(ActuallyEnterSpecialMission);
        m_specialMissionDialogDefinition.SetOnButtonBEvent(buttonBPressedEvent);

        PTUIDialogManager.QueueDialog(m_specialMissionDialogDefinition, PTUIDialogManager.BackgroundMode.Blur /*background*/);
    }

    private void ActuallyEnterSpecialMission()
    {
        UIActions_Missions.GetInstance().EnterMission();
    }

    /// <summary>
    /// The index is resolved before SetUp. Because the ID then differs from m_currentMissionID,
    /// SetUp performs a full rebuild.
    /// </summary>
    public void SetID(string id)
    {
        m_missionID = id;
        m_missionIndex = GameData.GetInstance().GetLevelIndexByID(m_missionID);
        SetUp();
    }

    /// <summary>
    /// Only stores the offset; the line layout changes at the next full refresh.
    /// </summary>
    public void SetLabelOffset(Vector2 labelOffset)
    {
        m_labelOffset = labelOffset;
    }

    public string GetID()
    {
        return m_missionID;
    }

    /// <summary>
    /// Spends the cached hard-currency cost; the purchase flow calls PurchaseSuccessful when it
    /// succeeds.
    /// </summary>
    public void Hurry()
    {
        UIActions.GetInstance().SpendCurrency("STR_RESCAN_NOW_BTN",   // Description of purchase, displayed to player
                                              true /*playStoreItem*/, // Keep this true. Allows purchase of items if player doesn't have enough cash.
                                              ECurrencyType.Hard /*currencyType*/,
                                              m_hardCurrencyHurryCost /*amount*/,
                                              PurchaseSuccessful,
                                              null /*onFlowAcknowledged*/);
    }

    /// <summary>
    /// Callback for a watched video ad: recharges without spending currency or recording a
    /// purchase.
    /// </summary>
    public void FreeHurry()
    {
        RechargePatrol();
    }

    /// <summary>
    /// Records the purchase under the level's ID before recharging, using the cost cached when the
    /// dialog was opened.
    /// </summary>
    public void PurchaseSuccessful()
    {
        GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);

        PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Patrol Mission Scan", "Hurry Patrol" + level.GetID(), ECurrencyType.Hard, m_hardCurrencyHurryCost);

        Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);

        RechargePatrol();
    }

    /// <summary>
    /// Patrol data is looked up again by index rather than from m_level.
    /// </summary>
    private void RechargePatrol()
    {
        GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);
        GameDataPatrol levelPatrol = level.GetChallenge(0) as GameDataPatrol;
        levelPatrol.RechargeInstantly();
    }

    public PTUIScreenButton PTUIButton { get { return m_button; } }

    public SpecialMissionType GetSpecialMissionType()
    {
        return m_specialMissionType;
    }

    private RectTransform m_cachedRectTrans;
    public RectTransform CachedRect { get { return m_cachedRectTrans; } }

    #region Planet Padlock
    [SerializeField] private UnityEngine.Sprite m_unlockedPadlockIcon = null;
    /// <summary>
    /// Both curves are sampled with the unlock timer, from 0 to 1 second: one maps to the panel
    /// width and the other to the padlock's height.
    /// </summary>
    [SerializeField] private AnimationCurve m_buttonPanelWidthCurve = null;
    [SerializeField] private AnimationCurve m_unlockingPadlockAnimCurve = null;

    private const float kunlockAnimTime = 1.0f;
    private const float kGlowPlayTime = 0.3f;

    private Vector3 m_initialPadlockPosition = Vector3.zero;
    /// <summary>
    /// Horizontal distance the padlock travels per second of the unlock animation.
    /// </summary>
    private float m_distanceToPopLockOff = 0.6f;

    /// <summary>
    /// Local unlocked state; SetUp compares it with the level to detect unlocks, and the animation
    /// sets it early.
    /// </summary>
    private bool m_unlocked = false;
    /// <summary>
    /// The unlock animation runs only once both flags are true. The map sets "allowed" and a full
    /// SetUp sets "need"; both are cleared when the animation starts.
    /// </summary>
    private bool m_allowedToPlayUnlockAnim = false;
    private bool m_needToPlayUnlockAnim = false;
    private bool m_unlockingInProgress = false;
    /// <summary>
    /// Seconds of unlock animation played, accumulated from deltaTime on each Refresh call while in
    /// progress.
    /// </summary>
    private float m_unlockingAnimTimer = 0.0f;

    private const string kPadlockAudioID = "FrontEnd_Padlock";
    private const string kGlowAudioID = "FrontEnd_Mission_Glow";
    private bool m_glowAudioPlayed = false;
    #endregion

    private bool m_highlight = false;

    /// <summary>
    /// Updated on every Refresh of a found mission; SelectThisMission uses it to choose between the
    /// details screen and the special mission dialog.
    /// </summary>
    private SpecialMissionType m_specialMissionType = SpecialMissionType.None;
    private GameDataLevel m_level = null;
    private int m_hardCurrencyHurryCost = 0;

    [SerializeField] PTUIDialogDefinition m_hurryDialog = null;
    [SerializeField] PTUIDialogDefinition m_specialMissionDialogDefinition = null;

    /// <summary>
    /// ID shown at the last SetUp; a mismatch with m_missionID forces a full rebuild.
    /// </summary>
    private string m_currentMissionID = string.Empty;
}
