/*
 * Runs a tween as a per-frame state machine that goes In, Wait, Out, Wait and back to In, while
 * None makes Update do nothing. Subclasses supply the In and Out steps, ApplyValue and
 * ReachedValue, which Update calls in that order. TransitionToNextStage reads m_previousState to
 * tell which side of a Wait it is on, so each start of In sets it to Wait. Reset returns to None,
 * and StartTweening, or OnEnable when m_playOnAwake is set, begins at In.
 */
using UnityEngine;
/// <summary>
/// 
///     PTBaseTween Class
/// </summary>
public abstract class PTBaseTweener : MonoBehaviour
{
    /// <summary>
    ///  Specifies the state of the tween
    ///  explicitly.
    /// </summary>
    protected enum State
    {
        None    = 0,
        In      = 1,
        Wait    = 2,
        Out     = 3,
        Count   = 4
    };

    [SerializeField]
    protected int                               m_id;
    protected State                             m_currentState;
    protected State                             m_previousState;

    [SerializeField]
    protected float                             m_speed = 1.0f;
    protected float                             m_originalSpeed;

    [SerializeField]
    protected float                             m_waitTime = 1.0f;
    protected float                             m_currentWaitTime;

    [SerializeField]
    protected bool                              m_playOnAwake = true;

    [SerializeField]
    protected bool                              m_looping = true;
    protected bool                              m_reverse;

    protected bool                              m_isTweening;

    protected void OnEnable()
    {
        Reset();

        // For the editor aspect of things, certain tweeners
        // are just set to play the animation anyway.
        if(m_playOnAwake)
        {
            m_previousState = State.Wait;
            m_currentState  = State.In;
            m_isTweening    = true;
        }
    }

    public void Update ()
    {
        if( m_currentState == State.None )
        {
            return;
        }

        if( m_currentState == State.In )
        {
            ExecuteStateIn();
        }
        else if( m_currentState == State.Out )
        {
            // When not looping, the first frame of Out resets the state to None, so the tween ends
            // after In and its wait. The Out step, ApplyValue and ReachedValue still run once in
            // this frame.
            if( !m_looping )
            {
                StopTweening();
                m_reverse       = false;
                m_isTweening    = false;
            }

            ExecuteStateOut();
        }
        else if( m_currentState == State.Wait )
        {
            // Wait only counts time: no step or ApplyValue runs until m_waitTime seconds have
            // passed.
            m_currentWaitTime += Time.deltaTime;

            if( m_currentWaitTime < m_waitTime)
            {
                return;
            }

            TransitionToNextStage();
            return;
        }

        ApplyValue();

        if( ReachedValue() )
        {
            TransitionToNextStage();
        }
    }

    public bool Reverse
    {
        get
        {
            return m_reverse;
        }

        set
        {
            // While looping, setting Reverse to true is ignored, but false is always stored.
            if( m_looping && value )
            {
                return;
            }

            m_reverse = value;
        }
    }

    public bool Looping
    {
        get
        {
            return m_looping;
        }

        set
        {
            // Turning looping on clears m_reverse, so the two flags are never both true after this
            // setter.
            if( m_reverse && value )
            {
                m_reverse = false;
            }

            m_looping = value;
        }
    }

    public int ID
    {
        get
        {
            return m_id;
        }
    }

    public float Speed
    {
        get
        {
            return m_speed;
        }
        
        set
        {
            m_speed          = value;
            m_originalSpeed  = m_speed;
        }
    }

    public virtual void StartTweening()
    {
        // With m_reverse set, Reset is skipped, so state that a subclass's Reset would restart,
        // such as a from-to tweener's current value, is kept.
        if(!m_reverse)
        {
            Reset();
        }

        m_previousState = State.Wait;
        m_currentState  = State.In;
        m_isTweening    = true;
    }

    public void StopTweening()
    {
        Reset();
    }

    public bool IsTweening()
    {
        return m_isTweening;
    }

	/// <summary>
	/// Trace: In ends while previous is Wait, so the else branch sets previous to In and current to
	/// Wait. After the wait, previous In gives Out. Out ends and gives Wait with previous Out, and
	/// after that wait comes In.
	/// </summary>
	void TransitionToNextStage()
	{
        if( m_previousState == State.In )
        {
           m_previousState  = State.Wait; 
           m_currentState   = State.Out; 
        }
        else if( m_previousState == State.Out )
        {
           m_previousState  = State.Wait; 
           m_currentState   = State.In;              
        }
        else
        {
           m_previousState      = m_currentState;
           m_currentState       = State.Wait;
           m_currentWaitTime    = 0.0f;
        }
	}       
    
    protected virtual void ApplyValue()
    {}

    protected virtual void ExecuteStateIn()
    {
    }

    protected virtual void ExecuteStateOut()
    {
    }
    
    protected virtual bool ReachedValue()
    {
        return false;
    }

    protected virtual void Reset()
    {
        m_previousState     = State.None; 
        m_currentState      = State.None; 
        m_isTweening        = false; 
        m_currentWaitTime   = 0.0f;
    }
}
