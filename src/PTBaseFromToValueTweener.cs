/*
 * Moves a float from m_fromValue toward m_toValue at m_speed units per second during In and back
 * during Out, taking the sign from which end is larger. The base tweener's Update calls these
 * steps and then ReachedValue to decide when to change stage. Reset, which the base OnEnable runs,
 * restarts the value at m_fromValue.
 */
using UnityEngine;
/// <summary>
/// 
///     PTBaseFromToValueTweener Class
/// 
///     client or subclass must override
/// </summary>
public abstract class PTBaseFromToValueTweener : PTBaseTweener
{
    [SerializeField]
    protected float                             m_fromValue;

    [SerializeField]
    protected Transform[]                       m_transformList;

    [SerializeField]
    protected float                             m_toValue = 1.0f;

    protected float                             m_currentValue = 1.0f;

    void OnEnable()
    {
        base.OnEnable();
    }

    void Update ()
    {
        base.Update ();
    }

    protected override void ExecuteStateIn()
    {
        if( m_fromValue < m_toValue )
        {
            m_currentValue += ( m_speed * Time.deltaTime );
        }
        else
        {
            m_currentValue -= ( m_speed * Time.deltaTime );  
        }
    }

    protected override void ExecuteStateOut()
    {
        if( m_fromValue < m_toValue )
        {
            m_currentValue -= ( m_speed * Time.deltaTime );
        }
        else
        {
             m_currentValue += ( m_speed * Time.deltaTime );        
        }
    }

    /// <summary>
    /// Checks the value against the end that the current stage heads toward. It uses &gt;= or
    /// &lt;=, so a step that overshoots still counts, and the value is not clamped. For example,
    /// with from 0, to 1, speed 2 and frames of 0.25 s, the value goes 0.5 and then 1.0, which ends
    /// In. In any other state it returns false.
    /// </summary>
    protected override bool ReachedValue()
    {
        if( m_fromValue < m_toValue )
        {
            if( m_currentState == State.In && m_currentValue >= m_toValue )
            {
                return true;
            }
            else if( m_currentState == State.Out && m_currentValue <= m_fromValue )
            {
                return true;
            }
        }
        else
        {
            if( m_currentState == State.In && m_currentValue <= m_toValue )
            {
                return true;
            }
            else if( m_currentState == State.Out && m_currentValue >= m_fromValue )
            {
                return true;
            }
        }

        return false;
    }

    protected override void Reset()
    {
        base.Reset();
        m_currentValue = m_fromValue;
    }
}
