/*
 * Moves m_transform's localPosition between m_fromPosition and m_toPosition through the
 * PTBaseTweener hooks. ExecuteStateIn and ExecuteStateOut advance m_currentPosition each call.
 * ReachedValue reports when that position is within 0.001 units of the current target, and
 * ApplyValue writes it to the transform. m_reverse swaps which end each state heads toward. Speed
 * may be multiplied by m_accelerationAmount on every step; StartTweening and Reset restore it from
 * m_originalSpeed. OnEnable records the local position, which Reset puts back and which replaces
 * m_fromPosition when m_fromOrigin is set.
 */
using UnityEngine;

public class PTPositionTweener : PTBaseTweener
{
    //----------------------------------------------------------------------------------------
    #region PUBLIC VARIABLES
    public Vector3 ToPosition
    {
        get { return m_toPosition; }
        set { m_toPosition = value; }
    }
    /// <summary>
    /// When m_fromOrigin is set, OnEnable overwrites this value with the recorded local position.
    /// </summary>
    public Vector3 FromPosition
    {
        get { return m_fromPosition; }
        set { m_fromPosition = value; }
    }
    #endregion
    //----------------------------------------------------------------------------------------
    #region SERIALIZATION

    [SerializeField]
    private Vector3 m_fromPosition;
    [SerializeField]
    private Vector3 m_toPosition;
    /// <summary>
    /// Must be assigned, since OnEnable, ApplyValue and Reset all read or write its localPosition.
    /// </summary>
    [SerializeField]
    private Transform m_transform;
    [SerializeField]
    private bool m_fromOrigin = true;
    /// <summary>
    /// Per-step speed multiplier: 1.1 grows speed by 10% each step, 0.9 decays it, and 0 leaves
    /// speed unchanged.
    /// </summary>
    [SerializeField]
    private float m_accelerationAmount;
    /// <summary>
    /// Chooses SmoothDamp or MoveTowards for the In state only; the Out state always uses
    /// SmoothDamp.
    /// </summary>
    [SerializeField]
    private bool m_smoothTween = true;
    #endregion
    //----------------------------------------------------------------------------------------
    #region PRIVATE VARIABLES
    private float m_smoothTime = 0.2f;
    /// <summary>
    /// Working position that the state methods advance and ApplyValue copies to the transform.
    /// </summary>
    private Vector3 m_currentPosition;
    private Vector3 m_originalPosition;
    /// <summary>
    /// SmoothDamp velocity, shared by both directions and cleared in Reset so a new run starts from
    /// rest.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    #endregion
    //----------------------------------------------------------------------------------------
    #region MONOBEHAVIOUR
    void OnEnable()
    {
        // Taken on each enable; OnDisable resets to this value, so the next enable records the
        // same spot unless the transform was moved in between.
        m_originalPosition = m_transform.localPosition;

        // Snapshot used to undo the speed changes from acceleration.
        m_originalSpeed = m_speed;

        base.OnEnable();

        if (m_fromOrigin)
        {
            m_fromPosition = m_originalPosition;
        }
    }

    void OnDisable()
    {
        Reset();
    }

    void Update()
    {
        base.Update();
    }
    #endregion
    //----------------------------------------------------------------------------------------
    #region MEMBER FUNCTIONS

    public override void StartTweening()
    {
        base.StartTweening();

        // In reverse, the working position is not moved back to the start; the tween continues
        // from wherever it is.
        if (!m_reverse)
        {
            m_currentPosition = m_fromPosition;
        }

        //Reset back to original value
        m_speed = m_originalSpeed;
    }

    /// <summary>
    /// Tween towards end position
    /// </summary>
    protected override void ExecuteStateIn()
    {
        // A negative multiplier would flip the speed's sign; that result is clamped to 0, which
        // stops further movement.
        if (m_accelerationAmount != 0)
        {
            m_speed *= m_accelerationAmount;

            if (m_speed < 0)
            {
                m_speed = 0;
            }
        }

        if (!m_reverse)
        {
            if (m_smoothTween)
            {
                // SmoothDamp treats m_speed as a maximum speed with a 0.2 s smoothing time.
                // MoveTowards steps m_speed × deltaTime per call, so speed 5 at 0.02 s moves 0.1
                // units.
                m_currentPosition = Vector3.SmoothDamp(m_currentPosition, m_toPosition, ref velocity, m_smoothTime, m_speed);
            }
            else
            {
                m_currentPosition = Vector3.MoveTowards(m_currentPosition, m_toPosition, m_speed * Time.deltaTime);
            }
        }
        else
        {
            if (m_smoothTween)
            {
                m_currentPosition = Vector3.SmoothDamp(m_currentPosition, m_fromPosition, ref velocity, m_smoothTime, m_speed);
            }
            else
            {
                m_currentPosition = Vector3.MoveTowards(m_currentPosition, m_fromPosition, m_speed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Tween towards original position
    /// </summary>
    protected override void ExecuteStateOut()
    {
        if (m_accelerationAmount != 0)
        {
            m_speed *= m_accelerationAmount;

            if (m_speed < 0)
            {
                m_speed = 0;
            }
        }

        if (!m_reverse)
        {
            m_currentPosition = Vector3.SmoothDamp(m_currentPosition, m_fromPosition, ref velocity, m_smoothTime, m_speed);
        }
        else
        {
            m_currentPosition = Vector3.SmoothDamp(m_currentPosition, m_toPosition, ref velocity, m_smoothTime, m_speed);
        }
    }

    /// <summary>
    /// The target depends on state and direction: not reversed, In aims at to and Out at from;
    /// reversed, the two are swapped. Any other state returns false.
    /// </summary>
    protected override bool ReachedValue()
    {
        if (!m_reverse)
        {
            if (m_currentState == State.In)
            {
                if (Vector3.Distance(m_currentPosition, m_toPosition) <= 0.001f)
                {
                    return true;
                }
            }

            //If we have reveresed and gone the all the way back to the original position
            if (m_currentState == State.Out)
            {
                if (Vector3.Distance(m_currentPosition, m_fromPosition) <= 0.001f)
                {
                    return true;
                }
            }
        }
        else
        {
            if (m_currentState == State.In)
            {
                if (Vector3.Distance(m_currentPosition, m_fromPosition) <= 0.001f)
                {
                    return true;
                }
            }

            if (m_currentState == State.Out)
            {
                if (Vector3.Distance(m_currentPosition, m_toPosition) <= 0.001f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    protected override void ApplyValue()
    {
        m_transform.localPosition = m_currentPosition;
    }

    /// <summary>
    /// Writes the recorded position straight to the transform rather than going through
    /// m_currentPosition and ApplyValue.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        m_transform.localPosition = m_originalPosition;
        velocity = Vector3.zero;

        m_speed = m_originalSpeed;
    }
    #endregion
}
