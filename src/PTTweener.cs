/*
 * Base for linear tweens: m_fValue moves between 0 and 1 at m_fRate per second, and each step
 * calls the abstract ApplyValue. Play derives the rate from duration, and a duration of zero or
 * less jumps straight to the end. InternalUpdate clamps at a bound, zeroes the rate and disables
 * the component, which stops Update. Skip and Reset snap the value to 1 or 0 and apply it at once.
 */
using UnityEngine;

public abstract class PTTweener : PTUITweener
{
    /// <summary>
    /// Seconds for a full run: 0.5 gives a rate of 2, so the value reaches 1 after 0.5 s.
    /// </summary>
    public float duration = 0.5f;

    protected float m_fValue = 0;
    protected float m_fRate = 0;

    //----------------------------------------------------------------------------------------
    #region MONOBEHAVIOUR
    private void Start()
    {
        InternalUpdate(0);
    }

    private void Update()
    {
        InternalUpdate(RealTime.deltaTime);
    }
    #endregion
    //----------------------------------------------------------------------------------------
    #region MEMBER FUNCTIONS

    protected virtual void InternalUpdate(float fTimeStep)
    {
        if (m_fRate > 0)
        {
            // Example: rate 2 and step 0.1 add 0.2.
            m_fValue += m_fRate * fTimeStep;
            if (m_fValue >= 1)
            {
                m_fValue = 1;
                m_fRate = 0;
                // Disabling stops Update; Play re-enables the component.
                enabled = false;
            }
        }
        // A separate if rather than else if: once the forward run ends the rate is 0, so this
        // branch cannot fire in the same call.
        if (m_fRate < 0)
        {
            m_fValue += m_fRate * fTimeStep;
            if (m_fValue <= 0)
            {
                m_fValue = 0;
                m_fRate = 0;
                enabled = false;
            }
        }
        // Runs on every call, including the zero steps from Start, Play, Skip and Reset, so the
        // current value always reaches the target.
        ApplyValue();
    }

    public override void Play(bool bForward)
    {
        if (bForward)
        {
            if (duration <= 0f)
            {
                m_fValue = 1f;
                m_fRate = 0f;
            }
            else
            {
                // Only the rate is set; the value is kept, so Play resumes from the current
                // progress.
                m_fRate = 1f / duration;
            }
        }
        else
        {
            if (duration <= 0f)
            {
                m_fValue = 0f;
                m_fRate = 0f;
            }
            else
            {
                m_fRate = -1f / duration;
            }
        }
        enabled = true;
        InternalUpdate(0.0f);
    }

    public override void Skip()
    {
        m_fValue = 1.0f;
        m_fRate = 0.0f;
        InternalUpdate(0.0f);
    }

    public override void Reset()
    {
        m_fValue = 0.0f;
        m_fRate = 0.0f;
        InternalUpdate(0.0f);
    }

    /// <summary>
    /// Check for tweening
    /// </summary>
    /// <returns></returns>
    public override bool IsTweening()
    {
        // A rate of zero means stopped, whether at an end or never started.
        return (m_fRate != 0);
    }

    /// <summary>
    /// Get Rate Value
    /// </summary>
    /// <returns></returns>
    public override float GetRate()
    {
        return m_fRate;
    }

    /// <summary>
    /// Extend to apply value during tweening
    /// </summary>
    public abstract void ApplyValue();

    /// <summary>
    /// Get Tween Value
    /// </summary>
    /// <returns></returns>
    public override float GetTweenValue()
    {
        return m_fValue;
    }
    #endregion
}
