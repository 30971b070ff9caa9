/*
 * Drives the forge animation every frame from the time elapsed on the selected pipeline. Elapsed
 * seconds are scaled by 1/m_totalDuration into a progress value, and each part (cast, lid, lid
 * lock, slot fill, valve, wipe mask) maps that progress through its own start and end window into
 * 0 to 1. After a full m_totalDuration has passed, the slot fill follows the pipeline's own
 * progress and the cast fill shrinks with it. When nothing is crafting, the UI is drawn at zero
 * progress.
 */
using UnityEngine;

public class Crafting_ForgeAnimator : MonoBehaviour
{
    private enum State
    {
        None,
        Closing,
        Filling,
        Opening,
        Open
    }

    [SerializeField]
    private float m_castStart;
    [SerializeField]
    private float m_castEnd = 1;
    [SerializeField]
    private float m_lidRotateStart = 0.7f;
    [SerializeField]
    private float m_lidRotateEnd = 1.1f;
    [SerializeField]
    private float m_slotFillStart = 0.9f;
    [SerializeField]
    private float m_slotFillEnd = 2.0f;
    [SerializeField]
    private float m_lidLockStart = 1.2f;
    [SerializeField]
    private float m_lidLockEnd = 1.3f;
    [SerializeField]
    private float m_valveMoveStart = 2.0f;
    [SerializeField]
    private float m_valveMoveEnd = 2.0f;
    [SerializeField]
    private float m_maskStart = 2.2f;
    [SerializeField]
    private float m_maskEnd = 2.15f;
    [SerializeField]
    private float m_totalDuration = 3.0f;
    
    [SerializeField]
    private Crafting_Cast       m_cast;
    [SerializeField]
    private CanvasGroup         m_fadeInOutCastElements;
    [SerializeField]
    private CraftingSlot[]      m_slots;
    [SerializeField]
    private RectTransform       m_wipeArea;
    [SerializeField]
    private RectTransform       m_castFill;

    private float               m_wipeAreaWidth;
    private float               m_castFillHeight;
    private float               m_invDuration;
    private bool                m_uiIsInResetState;

    private void Awake()
    {
        // Converts each window from seconds to a fraction of the total duration. With a total of
        // 3, the lid window of 0.7 to 1.1 seconds becomes about 0.233 to 0.367. This must run only
        // once, and a total duration of zero would make every scaled value infinite.
        m_invDuration = 1.0f / m_totalDuration;
        m_castStart *= m_invDuration;
        m_castEnd *= m_invDuration;
        m_lidRotateStart *= m_invDuration;
        m_lidRotateEnd *= m_invDuration;
        m_slotFillStart *= m_invDuration;
        m_slotFillEnd *= m_invDuration;
        m_valveMoveStart *= m_invDuration;
        m_valveMoveEnd *= m_invDuration;
        m_maskStart *= m_invDuration;
        m_maskEnd *= m_invDuration;
        m_lidLockStart *= m_invDuration;
        m_lidLockEnd *= m_invDuration;

        m_wipeAreaWidth = m_wipeArea.sizeDelta.x;
        m_castFillHeight = m_castFill.sizeDelta.y;
    }

    public void Refresh()
    {
        
    }

    private void Update()
    {
        GameDataCrafting crafting = GameData.GetInstance().GetCraftingData();
        int currentlySelectedPipeline = crafting.GetCurrentlySelectedPipelineIndex();
        // Counts as crafting only when a pipeline is selected (index 0 or more), holds an item,
        // and is not yet completed.
        bool pipelineCrafting = currentlySelectedPipeline >= 0 && crafting.GetPipelineItem(currentlySelectedPipeline) != null && !crafting.GetPipelineCompleted(currentlySelectedPipeline);
        if (pipelineCrafting)
        {
            m_uiIsInResetState = false;
            System.TimeSpan remainingTime = crafting.GetContinuousPipelineTimeRemaining(currentlySelectedPipeline);
            float pipelineDuration = crafting.GetPipelineDuration(currentlySelectedPipeline);
            // TimeSpan has 10,000,000 ticks per second, so this converts the remaining time to
            // seconds. A 60 second pipeline with 58.5 seconds left gives 1.5 elapsed, and a
            // progress of 0.5 when the total duration is 3.
            float timeElapsed = pipelineDuration - remainingTime.Ticks / 10000000f;
            float mainProgressValue = timeElapsed * m_invDuration;

            float slotFillVal = 0f;
            // At progress 1 or more the opening animation is finished, so the fill switches to the
            // pipeline's real progress instead of its animation window.
            if (mainProgressValue >= 1f)
            {
                slotFillVal = crafting.GetPipelineProgressFraction(currentlySelectedPipeline, m_totalDuration);
            }
            else
            {
                slotFillVal = GetInterpolatedValue(mainProgressValue, m_slotFillStart, m_slotFillEnd);
            }
            UpdateUI(mainProgressValue, slotFillVal);
        }
        else if (!m_uiIsInResetState)
        {
            ResetUI();
        }
    }

    private void UpdateUI(float mainProgressValue, float slotFillValue)
    {
        m_uiIsInResetState = false;
        float castVal = GetInterpolatedValue(mainProgressValue, m_castStart, m_castEnd);
        // The cast motion is eased and passed to Crafting_Cast, which scales it by its travel
        // distance.
        m_cast.UpdateObjects(PTMath.EaseIn(castVal));

        // As the cast closes, the cast elements and the gear scores fade out by the same amount.
        float inverse = 1.0f - castVal;
        m_fadeInOutCastElements.alpha = inverse;

        float castFillY = 0f;
        if (mainProgressValue >= 1f)
        {
            // The cast fill only drains after the opening animation: at a slot fill of 0.25, the
            // height is 0.75 of the full height. Before that it stays at 0.
            castFillY = (1f - slotFillValue) * m_castFillHeight;
        }
        else
        {
            slotFillValue = GetInterpolatedValue(mainProgressValue, m_slotFillStart, m_slotFillEnd);
        }

        float valveMove = GetInterpolatedValue(mainProgressValue, m_valveMoveStart, m_valveMoveEnd);
        float lidRotate = GetInterpolatedValue(mainProgressValue, m_lidRotateStart, m_lidRotateEnd);
        float lidLockOffset = GetInterpolatedValue(mainProgressValue, m_lidLockStart, m_lidLockEnd);

        for (int i = 0; i < m_slots.Length; i++)
        {
            m_slots[i].UpdateLid(castVal, lidRotate, lidLockOffset);
            m_slots[i].UpdateFillAmount(slotFillValue);
            m_slots[i].UpdateValve(valveMove);
            m_slots[i].UpdateGearScoreFade(inverse);
        }
        UpdateWipeMask(mainProgressValue);
        UpdateCastFill(castFillY);
    }

    private void ResetUI()
    {
        UpdateUI(0f, 0f);
    }

    /// <summary>
    /// Clamps to 0 at or below start and to 1 above end, and scales linearly between them: with a
    /// start of 0.3 and an end of 0.667, a value of 0.5 gives about 0.545. When end is not greater
    /// than start, as with the valve and mask windows, the result jumps from 0 to 1 once the value
    /// passes start, and the division is never reached.
    /// </summary>
    private float GetInterpolatedValue(float overallValue, float start, float end)
    {
        if (overallValue <= start)
        {
            return 0;
        }
        else if (overallValue > end)
        {
            return 1f;
        }
        else
        {
            return (overallValue - start) / (end - start);
        }
    }
    
    private void UpdateWipeMask(float value)
    {
        // The wipe mask's width grows from 0 to its width at Awake.
        float val = GetInterpolatedValue(value, m_maskStart, m_maskEnd);
        Vector2 size = m_wipeArea.sizeDelta;
        size.x = m_wipeAreaWidth * val;
        m_wipeArea.sizeDelta = size;
    }

    private void UpdateCastFill(float castFillY)
    {
        // Sets the cast fill's height to the value computed in UpdateUI.
        Vector2 size = m_castFill.sizeDelta;
        size.y = castFillY;
        m_castFill.sizeDelta = size;
    }
}
