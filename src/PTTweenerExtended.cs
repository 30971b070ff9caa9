using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tween base with delay, looping, ping-pong, timed triggers and optional syncing to another
/// tweener's progress.
/// </summary>
public abstract class PTTweenerExtended : PTUITweener
{
    public enum LoopType
    {
        None,
        Loop,
        PingPong
    }

    public enum BeginType
    {
        Start,
        OnEnable,
        Manual,
        /// <summary>
        /// Boot starts partway through the cycle based on the current clock, so separate tweens
        /// stay in phase.
        /// </summary>
        Boot //and just run forever. this only applies on enable
    }

    public BeginType startType = BeginType.OnEnable;

    //-------------------------------------------------------------
    #region VARIABLES

    public LoopType loop;
    public bool loopDelay;//will delay between loops

    public float duration = 0.5f;
    public float delay;

    /// <summary>
    /// With a cap, a long frame moves progress by at most deltaCap, so a tween can take longer than
    /// duration.
    /// </summary>
    public float deltaCap;//clamps delta time change to this to avoid frame rate blips when recalculating the curve. not recommended for beginTypes that Boot

    public bool useRealtime = true;

    protected bool m_synchedWithOther = false;

    public PTTweenerExtended syncWith;
    protected float m_startTime;
    protected float m_internalTime;

    protected bool m_delaying = false;
    protected bool m_waitingForReenable = false;

    protected bool m_soundPending = false;

    public List<PTTweenerTriggerSFX> m_triggerSFX = new List<PTTweenerTriggerSFX>();
    public List<PTTweenerTriggerPFX> m_triggerPFX = new List<PTTweenerTriggerPFX>();
    protected List<PTTweenerTrigger> m_triggers_combined;

    protected float m_fValue;
    protected float m_fRate;

    private bool m_isInitialised = false;

    [System.NonSerialized]
    public System.Action OnTweenFinish;

    #endregion
    //-------------------------------------------------------------
    #region MONOBEHAVIOUR
    protected float DeltaTime
    {
        get { return useRealtime ? RealTime.deltaTime : Time.deltaTime; }
    }
    protected float CurrentTime
    {
        get { return useRealtime ? RealTime.time : Time.time; }
    }

    protected virtual void Awake()
    {
        if (!m_isInitialised)
        {
            Init();
        }

        // A tweener synced with another never advances itself and only mirrors syncWith's
        // progress.
        if (syncWith != null)
        {
            m_synchedWithOther = true;
        }
    }

    protected virtual void OnEnable()
    {
        if (m_synchedWithOther)
        {
            ApplyValue();
            return;
        }

        m_waitingForReenable = false;

        if (startType == BeginType.OnEnable)
        {
            RestartWithDelay(true);
        }

        if (startType == BeginType.Boot)
        {
            // Example: time 7.3, delay 0.3, duration 2 gives (7.0 % 2) / 2 = 0.5, halfway through
            // the cycle.
            m_fValue = (CurrentTime - delay) % duration / duration;
            Play(true);
        }
    }

    protected virtual void Start()
    {
        if (m_synchedWithOther)
        {
            ApplyValue();
            return;
        }

        if (startType == BeginType.Start)
        {
            RestartWithDelay(true);
        }
    }

    protected virtual void Update()
    {
        Update(DeltaTime);
    }

    protected virtual void Update(float deltaTime)
    {
        // Internal time runs even while synced or stopped, so delay start times are measured
        // against it.
        m_internalTime += deltaTime;


        if (m_synchedWithOther)
        {
            ApplyValue();
            return;
        }

        if (m_waitingForReenable)
        {
            //we've already stopped playing and are disabled, so wont get Enable called again until someone else restarts us. so nothing left to do here.
            return;
        }

        // The delay is compared with m_internalTime, which RestartWithDelay zeroes, not with the
        // real clock.
        if (m_delaying)
        {
            if (m_internalTime >= m_startTime)
            {
                m_delaying = false;

                Play(true);
            }
        }
        else
        {
            InternalUpdate(deltaTime);
        }
    }
    #endregion
    //-------------------------------------------------------------
    #region MEMBER FUNCTIONS

    protected virtual void Init()
    {
        m_isInitialised = true;

        m_triggers_combined = new List<PTTweenerTrigger>();
        foreach(PTTweenerTriggerPFX pfx in m_triggerPFX)
            m_triggers_combined.Add(pfx); 
        foreach (PTTweenerTriggerSFX sfx in m_triggerSFX)
            m_triggers_combined.Add(sfx);
    }

    public override void Play(bool bForward = true)
    {
        if (!m_isInitialised) Init();

        // Every trigger is re-armed on each Play, so a replay fires its sounds and particles
        // again.
        for (int i = 0; i < m_triggers_combined.Count; i++)
            m_triggers_combined[i].Pending = true;

        if (m_synchedWithOther)
        {
            CheckTriggers();
            ApplyValue();
            return;
        }

        if (bForward)
        {
            if (duration <= 0f)
            {
                m_fValue = 1f;
                m_fRate = 0f;
            }
            else
            {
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
        m_waitingForReenable = false;
        InternalUpdate(0.0f);
    }

    public override void Skip()
    {
        if (!m_isInitialised) Init();

        if (m_synchedWithOther)
        {
            ApplyValue();
            return;
        }

        m_fValue = 1.0f;
        m_fRate = 0.0f;
        InternalUpdate(0.0f);
    }

    public override void Reset()
    {
        if (!m_isInitialised) Init();

        if (m_synchedWithOther)
        {
            ApplyValue();
            return;
        }

        m_internalTime = 0;
        m_fValue = 0.0f;
        m_fRate = 0.0f;

        InternalUpdate(0.0f);
    }

    public virtual void RestartWithDelay(bool forwards = true)
    {
        if (!m_isInitialised) Init();

        m_internalTime = 0f;
        m_waitingForReenable = false;

        if (m_synchedWithOther)
        {
            ApplyValue();
            return;
        }

        // Puts progress at the starting end so a delayed tween shows its initial state while
        // waiting.
        m_fValue = forwards ? 0f : 1f;

        if (delay > 0)
        {
            ApplyValue(); //stay effectively neutral. this means that we can still do things like revealing an element after a delay and only have to call this method and let the sceen finish populating.
            m_startTime = m_internalTime + delay;
            m_delaying = true;
            enabled = true;
        }
        else
        {
            Play(forwards);
        }
    }

    /// <summary>
    /// Whether this PTTweener is currently applying a visual change
    /// </summary>
    public override bool IsTweening()
    {
        return m_synchedWithOther ? syncWith.IsTweening() : (m_fRate != 0 && !m_delaying);
    }

    /// <summary>
    /// Positive if playing forward, Negative if playing backwards.
    /// </summary>
    public override float GetRate()
    {
        if (m_synchedWithOther)
            return syncWith.GetRate();

        return m_fRate;
    }

    /// <summary>
    /// A float varying from 0.0 to 1.0 representing the progress of this tween.
    /// </summary>
    public override float GetTweenValue()
    {
        return m_synchedWithOther ? syncWith.GetTweenValue() : m_fValue;
    }

    /// <summary>
    /// The linear progress value, without any curve a derived tweener applies in GetTweenValue.
    /// </summary>
    public float GetRawValue()
    {
        return m_synchedWithOther ? syncWith.GetRawValue() : m_fValue;
    }
    #endregion
    //-------------------------------------------------------------
    #region INTERNAL TWEEN FUNCTIONS

    /// <summary>
    /// Update method that is called in Tweener Update()
    /// </summary>
    protected virtual void InternalUpdate(float fTimeStep)
    {
        // Only the end that was crossed is handled per frame; ping-pong flips the rate, so the
        // second check does not run the same frame.
        if (m_fRate > 0)
        {
            float delta = m_fRate * fTimeStep;

            if (deltaCap > 0f)
                delta = Mathf.Min(deltaCap, delta);

            m_fValue += delta;
            if (m_fValue >= 1f)
            {
                // The overshoot past 1 is passed on so looping keeps its timing instead of losing
                // the extra frame time.
                OnEndReached(true, m_fValue - 1f);
            }
        }
        if (m_fRate < 0)
        {
            float delta = m_fRate * fTimeStep;

            if (deltaCap > 0f)
                delta = Mathf.Max(-deltaCap, delta);

            m_fValue += delta;
            if (m_fValue <= 0)
            {
                OnEndReached(false, -m_fValue);
            }
        }
        CheckTriggers();
        ApplyValue();
    }

    protected void OnEndReached(bool forwards, float overhang)
    {
        // The modulo stops one large frame from looping several times; for example an overhang of
        // 2.3 becomes 0.3.
        overhang = overhang % 1f; //In case of delta spikes

        switch (loop)
        {
            case LoopType.None:
                m_fValue = forwards ? 1f : 0f;
                m_fRate = 0f;//stop playing.
                // An OnEnable tweener stays enabled and only flags itself, since disabling would
                // block its own restart.
                if (startType != BeginType.OnEnable)//or we'll never be able to play again
                {
                    enabled = false;//disable ourselves, saving calcs and also so that we can check back in and be re-enabled at any time
                }
                else
                {
                    m_waitingForReenable = true;
                }

                if (OnTweenFinish != null)
                {
                    OnTweenFinish();
                    // Cleared after the call, so each OnTweenFinish callback runs once only.
                    OnTweenFinish = null;
                }
                break;
            case LoopType.Loop:
                // Loop jumps back to the starting end plus the overshoot; with loopDelay it
                // instead restarts from 0 after the delay.
                m_fValue = forwards ? overhang : 1f - overhang;
                if (loopDelay)
                {
                    RestartWithDelay(forwards);
                }
                break;
            case LoopType.PingPong:
                // Ping-pong mirrors the overshoot back inside the range and reverses direction, so
                // it never reaches the finish branch.
                m_fValue = forwards ? 1f - overhang : overhang;
                m_fRate *= -1;
                break;
        }
    }

    private void CheckTriggers()
    {
        if (m_triggers_combined == null) return;

        for (int i = 0; i < m_triggers_combined.Count; i++)
        {
            // Compared with the raw linear progress, not the curved value, so AtProgress is a
            // fraction of the duration.
            if (m_triggers_combined[i].Pending && m_fValue >= m_triggers_combined[i].AtProgress)
            {
                m_triggers_combined[i].TriggerNow();
                m_triggers_combined[i].Pending = false;
            }
        }
    }
    #endregion
    //-------------------------------------------------------------
    #region PREVIEW HELPERS

    public virtual void EDITOR_InitForPreview()
    {
        // Runs Init and Awake directly, because in the editor they may not have been called.
        Init();
        Awake();
        RestartWithDelay(true);
        m_waitingForReenable = false;
    }

    public virtual void EDITOR_ResetToEnd()
    {
        m_fValue = 1f;
        ApplyValue();
    }

    public virtual void EDITOR_UpdatePreview(float deltaTime)
    {
        m_waitingForReenable = false;
        Update(deltaTime);
    }
    #endregion
    //-------------------------------------------------------------
    #region ABSTRACT FUNCTIONS
    protected abstract void ApplyValue(); //Extend to take action based on tween value
    #endregion
}
