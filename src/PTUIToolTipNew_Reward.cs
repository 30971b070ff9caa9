/*
 * Fills the tooltip with text from a UIRewardView on the same object. The text is refreshed during
 * setup, whenever the object is enabled, and whenever the view raises RewardSetEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUIToolTipNew_Reward : PTUIToolTipNew
{
    public enum RewardSources
    {
        FromRewardObject,
    }

    [SerializeField]
    private RewardSources m_rewardFrom;

    #region Caching
    
    private UIRewardView m_rewardView;
    
    #endregion

    protected override void Start()
    {
        if (m_rewardFrom == RewardSources.FromRewardObject)
        {
            m_rewardView = GetComponent<UIRewardView>();
        }

        // The handler is subscribed before base.Start creates the tooltip, and base.Start then
        // calls the overridden SetupVisuals, which sets the first text.
        m_rewardView.RewardSetEvent += OnRewardGetsSet;
        
        base.Start();
    }

    protected override void SetupVisuals()
    {
        // The text is set before Initialise runs in the base method.
        RefreshRewardString();
        
        base.SetupVisuals();
    }

    #region Update from events
    
    /// <summary>
    /// On the first enable this runs before Start, when no tooltip or view exists yet, so the guard
    /// in RefreshRewardString makes it do nothing.
    /// </summary>
    protected void OnEnable()
    {
        RefreshRewardString();
    }

    protected void OnRewardGetsSet()
    {
        RefreshRewardString();
    }

    #endregion
    
    #region Setting actual string
    
    private void RefreshRewardString()
    {
        if (m_createdTooltip == null || m_rewardView == null)
            return;
        
        if (m_rewardFrom == RewardSources.FromRewardObject)
            m_createdTooltip.SetText(m_rewardView.GetToolTipString());
    }
    
    #endregion
}
