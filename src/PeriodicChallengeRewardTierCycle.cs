/*
 * A reward tier that shows its reward views one at a time, switching every
 * m_fTimeBeforeSwitchToNextElement seconds and, when a CanvasGroup is present, fading out and in
 * around each switch.
 */
using UnityEngine;

public class PeriodicChallengeRewardTierCycle : PeriodicChallengeRewardTier
{
    [SerializeField]
    private float m_fTimeBeforeSwitchToNextElement = 2.5f;
    [SerializeField]
    private float m_fadeTime = 0.25f;

    private float m_fTimerSwitchElement = 0.0f;
    private int m_indexSwitchElement = 0;
    private CanvasGroup m_canvasGroup;
    private bool m_doFading = false;

    // Use this for initialization
    void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_doFading = m_canvasGroup != null;
    }
	
	// Update is called once per frame
	void Update()
    {
        m_fTimerSwitchElement += Time.deltaTime;

        if(m_doFading)
        {
            // Alpha is a triangle over the switch period clipped at m_fadeTime: with 2.5 s and
            // 0.25 s it rises from 0 to 1 over the first 0.25 s, stays at 1, and falls to 0 over
            // the last 0.25 s.
            float alpha = Mathf.Min((0.5f * m_fTimeBeforeSwitchToNextElement) - (Mathf.Abs(m_fTimerSwitchElement - (0.5f * m_fTimeBeforeSwitchToNextElement))), m_fadeTime) / m_fadeTime;
            m_canvasGroup.alpha = alpha;
        }

        if (m_fTimerSwitchElement > m_fTimeBeforeSwitchToNextElement)
        {
            m_rewardViews[m_indexSwitchElement].gameObject.SetActive(false);

            m_indexSwitchElement++;
            if(m_indexSwitchElement >= m_rewardViews.Length)
            {
                m_indexSwitchElement = 0;
            }

            m_rewardViews[m_indexSwitchElement].gameObject.SetActive(true);
            m_fTimerSwitchElement = 0.0f;
        }
    }

    /// <summary>
    /// Every setup call ends in Reset, so views the base class showed are hidden again and only
    /// view 0 stays visible; m_rewardViews needs at least one entry.
    /// </summary>
    public override void SetupRewardView(int index, RewardInstance rid, uint? itemGenSeed)
    {
        base.SetupRewardView(index, rid, itemGenSeed);

        Reset();
    }

    public void Reset()
    {
        foreach (UIRewardView rewardView in m_rewardViews)
        {
            rewardView.gameObject.SetActive(false);
        }

        m_rewardViews[0].gameObject.SetActive(true);
        m_fTimerSwitchElement = 0.0f;
        m_indexSwitchElement = 0;
    }
}
