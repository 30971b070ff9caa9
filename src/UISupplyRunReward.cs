using UnityEngine;
using UnityEngine.Serialization;

public class UISupplyRunReward : MonoBehaviour
{
    /// <summary>
    /// 
    /// Combat Medals: displays rarity of medal instead of a chance.
    /// * Avoids confusion as combat medals have multiple quantities with the same rarity. 
    /// 
    /// The remainder rewards: display quantity instead of a chance - When you have a fixed number of prizes, a remaining 
    /// objective is more helpful.
    /// 
    /// </summary>
    public enum Mode
    {
        ShowRarity,
        ShowCount
    }

    [SerializeField]
    int m_rewardID;

    /// <summary>
    /// Keeps values serialized under the name m_chanceText.
    /// </summary>
    [FormerlySerializedAs("m_chanceText")]
    [SerializeField]
    DrateLinMeshPro m_text;

    [SerializeField]
    UIRewardView m_rewardView;

    RewardInstance m_rewardInstance;
    /// <summary>
    /// Defaults to ShowRarity until Setup sets it.
    /// </summary>
    Mode m_displayMode;
    
    int m_count;
    
    /// <summary>
    /// Stays -1 until SetRewardChance runs, so ShowRarity before then formats -1.
    /// </summary>
    float m_chanceNumber = -1.0f;

    public void SetRewardChance(float itemWeight)
    {
        m_chanceNumber = itemWeight;
        UpdateText();
    }

    public void SetRewardCount(int count)
    {
        m_count = count;
        UpdateText();
    }

    void UpdateText()
    {
        switch (m_displayMode)
        {
            case Mode.ShowRarity:
                {
                    m_text.text = GameText.GetRarityString(m_chanceNumber);
                    break;
                }
            case Mode.ShowCount:
                {
                    // Shows the count as, for example, "x3".
                    m_text.text = "x" + m_count.ToString();
                    break;
                }
        }
    }

    public void Setup(Mode displayMode, RewardInstance rewardInst)
    {
        m_displayMode = displayMode;
        m_rewardInstance = rewardInst;

        // A negative RandomSeed means no seed and is passed on as null.
        uint? randomSeed = rewardInst.RandomSeed >= 0 ? (uint)rewardInst.RandomSeed : (uint?)null;
        
        if (m_rewardView != null)
        {
            m_rewardView.ShowReward(m_rewardInstance, randomSeed);
        }

        // Rarity mode puts the reward view after the left-aligned text. Count mode puts it first
        // with centred text.
        if (displayMode == Mode.ShowRarity)
        {
            if (m_rewardView != null)
                m_rewardView.transform.SetAsLastSibling();
            m_text.alignment = TMPro.TextAlignmentOptions.Left;
        }
        else
        {
            if (m_rewardView != null)
                m_rewardView.transform.SetAsFirstSibling();
            m_text.alignment = TMPro.TextAlignmentOptions.Center;
        }
    }

    //Accessors
    public RewardInstance RewardInstance
    {
        get { return m_rewardInstance; }
        set { m_rewardInstance = value; }
    }
    public UIRewardView GetRewardView()
    {
        return m_rewardView;
    }

    public int GetID()
    {
        return m_rewardID;
    }
}
