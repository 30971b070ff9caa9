/*
 * Cycles through groups of UI transforms by fading one group's CanvasRenderers at a time. Update
 * runs a three-state loop over one shared alpha value: FadeOut, then FadeIn, then Wait, then
 * FadeOut again. That alpha is applied only to the group at m_indexUIGroupActive.
 * TransitionToNextFadeStage moves between the states, and when it leaves FadeOut it advances the
 * index through GetNextUIGroupIndex, so the next group is the one that fades in. Reset shows group
 * 0 at full alpha, hides every other group and starts in FadeOut; it runs on enable and whenever
 * the inspector flag is ticked.
 */
using UnityEngine;

public class PTMultipleUIFadeTweener : MonoBehaviour
{
    //----------------------------------------------------------------------------------------
    #region INTERNAL CLASS

    private enum FadeState { FadeIn, Wait, FadeOut }

    [System.Serializable]
    private struct UIElementToFade
    {
        /// <summary>
        /// Every transform in a group gets the same alpha; transforms without a CanvasRenderer are
        /// skipped.
        /// </summary>
        public Transform[] m_transformList;
    }

    #endregion
    //----------------------------------------------------------------------------------------
    #region PUBLIC VARIABLES

    [SerializeField] UIElementToFade[] m_UIElementListToFade;

    /// <summary>
    /// Works as an inspector button: Update clears it and calls Reset once.
    /// </summary>
    public bool m_bReset;

    /// <summary>
    /// The shared alpha can drift past 1 or below 0 within a frame; only the upper end is capped
    /// when it is written to renderers.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float m_activeElementAlphaValue = 1.0f;

    /// <summary>
    /// Alpha units per second, so 1.0 fades a group fully in or out in about one second.
    /// </summary>
    [SerializeField] private float FadeSpeed = 1.0f;
    /// <summary>
    /// Seconds a fully faded-in group is held before it starts fading out.
    /// </summary>
    [SerializeField] private float m_WaitTime = 1.0f;

    #endregion
    //----------------------------------------------------------------------------------------
    #region PRIVATE VARIABLES

    private FadeState m_currentFadingState = FadeState.FadeOut;

    /// <summary>
    /// Only this group is written to during fading; the other groups keep the alpha they last
    /// received.
    /// </summary>
    private int m_indexUIGroupActive = 0;

    //Timer variables
    private float m_currentWaitTime = 0.0f;

    #endregion
    //----------------------------------------------------------------------------------------
    #region MONOBEHAVIOUR

    void OnEnable()
    {
        Reset();
    }

    void Update()
    {
        //Set to false for inspector button ticking
        if (m_bReset)
        {
            // Cleared before Reset runs, so one tick of the flag causes exactly one reset.
            m_bReset = false;
            Reset();
        }

        if (m_UIElementListToFade == null)
        {
            return;
        }

        if (m_currentFadingState == FadeState.FadeOut)
        {
            // Example: FadeSpeed 1 and deltaTime 0.02 lower alpha by 0.02 this frame.
            m_activeElementAlphaValue -= FadeSpeed * Time.deltaTime;
        }
        else if (m_currentFadingState == FadeState.FadeIn)
        {
            m_activeElementAlphaValue += FadeSpeed * Time.deltaTime;
        }
        else if (m_currentFadingState == FadeState.Wait)
        {
            // While waiting, alpha is neither changed nor reapplied; only the timer advances.
            m_currentWaitTime += Time.deltaTime;
            if (m_currentWaitTime >= m_WaitTime)
            {
                TransitionToNextFadeStage();
            }

            //return early since we don't need to apply a wait value
            return;
        }

        foreach (Transform uiElement in m_UIElementListToFade[m_indexUIGroupActive].m_transformList)
        {
            CanvasRenderer canvasRenderer = uiElement.GetComponent<CanvasRenderer>();
            if (canvasRenderer != null)
            {
                // Mathf.Min caps the FadeIn overshoot, for example 1.01 becomes 1.
                canvasRenderer.SetAlpha(Mathf.Min(1.0f, m_activeElementAlphaValue));
            }
        }

        // Bounds are tested after applying, so the renderers receive the final value before the
        // state changes.
        if (m_currentFadingState == FadeState.FadeOut)
        {
            if (m_activeElementAlphaValue <= 0.0f)
            {
                TransitionToNextFadeStage();
            }
        }
        else if (m_currentFadingState == FadeState.FadeIn)
        {
            if (m_activeElementAlphaValue >= 1.0f)
            {
                TransitionToNextFadeStage();
            }
        }
    }

    #endregion
    //----------------------------------------------------------------------------------------
    #region PRIVATE FUNCTIONS
    private int GetNextUIGroupIndex()
    {
        // Wraps to the first group. With 3 groups, index 2 becomes 0; with a single group, the
        // same group fades out and back in.
        int result = m_indexUIGroupActive;

        result++;

        if (result >= m_UIElementListToFade.Length)
        {
            result = 0;//loop

        }
        return result;
    }

    private void TransitionToNextFadeStage()
    {
        if (m_currentFadingState == FadeState.FadeIn)
        {
            m_currentFadingState = FadeState.Wait;
            m_currentWaitTime = 0.0f;
        }
        else if (m_currentFadingState == FadeState.Wait)
        {
            m_currentFadingState = FadeState.FadeOut;
        }
        else if (m_currentFadingState == FadeState.FadeOut)
        {
            // The next group fades in starting from the current alpha, which is at or just below
            // 0.
            m_currentFadingState = FadeState.FadeIn;

            m_indexUIGroupActive = GetNextUIGroupIndex();
        }
    }

    public void Reset()
    {
        // Starting at 1 makes group 0 fully visible, and it begins fading out on the next Update.
        m_activeElementAlphaValue = 1.0f;

        for (int index = 0; index < m_UIElementListToFade.Length; ++index)
        {
            float alphaValue = index == 0 ? m_activeElementAlphaValue : 0.0f;

            foreach (Transform uiElement in m_UIElementListToFade[index].m_transformList)
            {
                CanvasRenderer canvasRenderer = uiElement.GetComponent<CanvasRenderer>();
                if (canvasRenderer != null)
                {
                    canvasRenderer.SetAlpha(alphaValue);
                }
            }
        }

        m_currentFadingState = FadeState.FadeOut;

        m_indexUIGroupActive = 0;
    }

    #endregion
}
