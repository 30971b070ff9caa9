/*
 * Starts a list of tweeners one after another with Play(true). After starting an entry it waits
 * delayAfter seconds, and for waitUntilComplete entries it first waits until that tweener stops,
 * before starting the next. The inherited m_fValue serves only as a status marker: Play sets 0.5
 * with rate 1 (running), completion or Skip sets 1, and Reset sets 0. The overridden
 * InternalUpdate does nothing unless the value is strictly between 0 and 1, so the inherited value
 * advance never runs here. Skip and Reset are passed on to every non-null entry.
 */
using UnityEngine;

//----------------------------------------------------------------------
#region CLASS DEFINITIONS

[System.Serializable]
public class PTTweenSequenceEntry
{
    /// <summary>
    /// A null tweener is skipped, but its slot still uses up one step of the sequence.
    /// </summary>
    public PTTweener tweener = null;
    public bool waitUntilComplete = false;
    /// <summary>
    /// Counted down before the next entry starts. For a waited entry the countdown only begins once
    /// that entry has finished.
    /// </summary>
    public float delayAfter = 0.0f;
}
#endregion
//----------------------------------------------------------------------
public class PTTweenSequencer : PTTweener
{
    public PTTweenSequenceEntry[] m_tweenerSequence;

    /// <summary>
    /// Index of the next entry to start. Play does not rewind it, so replaying without Reset
    /// finishes as soon as nothing is tweening.
    /// </summary>
    private int m_currentTweener = 0;
    private float m_delayTimer = 0.0f;
    /// <summary>
    /// -1 means no entry is being waited on.
    /// </summary>
    private int m_waitUntilCompleteIndex = -1;

    //----------------------------------------------------------------------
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
    //----------------------------------------------------------------------
    #region INTERNAL TWEEN FUNCTIONS

    protected override void InternalUpdate(float fTimeStep)
    {
        // Blocks updates before Play and after completion.
        if (m_fValue > 0.0f && m_fValue < 1.0f)
        {
            if (m_waitUntilCompleteIndex >= 0)
            {
                if (!m_tweenerSequence[m_waitUntilCompleteIndex].tweener.IsTweening())
                {
                    m_waitUntilCompleteIndex = -1;
                }
                else //If it's still tweening, early out
                {
                    return;
                }
            }

            if (m_currentTweener < m_tweenerSequence.Length)
            {
                m_delayTimer -= fTimeStep;
                // After Reset the timer is 0, so the InternalUpdate(0) inside Play starts the
                // first entry immediately.
                if (m_delayTimer <= 0.0f)
                {
                    PTTweenSequenceEntry entry = m_tweenerSequence[m_currentTweener];
                    if (entry.tweener != null)
                    {
                        entry.tweener.Play(true);
                        m_delayTimer = entry.delayAfter;

                        if (entry.waitUntilComplete == true)
                        {
                            m_waitUntilCompleteIndex = m_currentTweener;
                        }
                    }
                    // The index advances even for a null tweener; the timer stays at or below 0,
                    // so the next entry starts on the next update.
                    m_currentTweener += 1;
                }
            }
            else if (m_currentTweener >= m_tweenerSequence.Length)
            {
                // The flag becomes true if any non-null entry is still tweening; the sequence is
                // marked finished only when none is.
                bool bAllAppliedDone = false;
                for (int i = 0; i < m_tweenerSequence.Length; i++)
                {
                    bAllAppliedDone |= (m_tweenerSequence[i].tweener != null && m_tweenerSequence[i].tweener.IsTweening());
                }
                if (bAllAppliedDone == false)
                {
                    m_fRate = 0.0f;
                    m_fValue = 1.0f;
                }
            }
        }
    }

    public override void Play(bool bForward)
    {
        if (bForward)
        {
            // Play(false) leaves value and rate unchanged and only re-enables the component and
            // runs one update.
            m_fValue = 0.5f;
            m_fRate = 1.0f;
        }
        enabled = true;
        InternalUpdate(0.0f);
    }

    public override void Skip()
    {
        m_fValue = 1.0f;
        m_fRate = 0.0f;

        // Puts the index past the end so no further entries start.
        m_currentTweener = m_tweenerSequence.Length + 1;
        m_waitUntilCompleteIndex = -1;
        for (int i = 0; i < m_tweenerSequence.Length; i++)
        {
            if(m_tweenerSequence[i].tweener != null)
            {
                m_tweenerSequence[i].tweener.Skip();
            }
        }
    }

    #endregion
    //----------------------------------------------------------------------
    #region MEMBER FUNCTIONS

    public override void Reset()
    {
        m_currentTweener = 0;
        m_fValue = 0.0f;
        m_fRate = 0.0f;

        m_currentTweener = 0;
        m_waitUntilCompleteIndex = -1;

        for (int i = 0; i < m_tweenerSequence.Length; i++)
        {
            if (m_tweenerSequence[i].tweener != null)
            {
                m_tweenerSequence[i].tweener.Reset();
            }
        }
    }

    /// <summary>
    /// Empty because the sequencer has no visual output of its own.
    /// </summary>
    public override void ApplyValue()
    {
    }
    #endregion
}
