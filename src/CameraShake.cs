/*
 * Builds a camera position offset each step from two decaying effects: random jitter set up by the
 * trigger methods, and a sine-based wobble started by TriggerWobble. Process rebuilds the offset
 * from zero, so call it once per step before GetPositionOffset. Both timers drop at twice the time
 * step, so a timer of 1 lasts half a second.
 */
using UnityEngine;

public class CameraShake
{
    private float m_fShakeTimer;
    private float m_fWobbleTimer;
    private float m_fWobbleCycle;

    private Vector3 m_vPosOfs = Vector3.zero;

    private const float c_fSmallShakeForce = 0.25f;
    private const float c_fBigShakeForce = 0.5f;


    private float m_fCurrentShakeForce = c_fSmallShakeForce;

    public void Process (float fTimeStep)
    {
        m_vPosOfs = Vector3.zero;

        if (m_fShakeTimer > 0f)
        {
            // The jitter radius is force times remaining timer, so a big shake starts at 0.5 × 2 =
            // 1 unit and shrinks linearly.
            m_vPosOfs += Random.insideUnitSphere * (m_fCurrentShakeForce * m_fShakeTimer);

            m_fShakeTimer -= (fTimeStep * 2f);
        }

        if (m_fWobbleTimer > 0f)
        {
            m_fWobbleCycle += fTimeStep;

            float fForce = 0.015f;
            Vector3 vWobble;
            vWobble.x = (Mathf.Sin(m_fWobbleCycle * 15f) + Mathf.Cos(m_fWobbleCycle * 39f)) * fForce;
            vWobble.y = (Mathf.Sin(m_fWobbleCycle * 23f) + Mathf.Cos(m_fWobbleCycle * 37f)) * (fForce * 2f);
            vWobble.z = (Mathf.Sin(m_fWobbleCycle * 17f) + Mathf.Cos(m_fWobbleCycle * 22f)) * fForce;

            m_fWobbleTimer -= (fTimeStep * 2f);

            m_vPosOfs += (vWobble * m_fWobbleTimer);
        }
        else
        {
            // A new random phase while idle makes each wobble begin at a different point on its
            // curve.
            m_fWobbleCycle = Random.Range(0f, 1000f);
        }

    }

    public Vector3 GetPositionOffset ()
    {
        return m_vPosOfs;
    }

    public void TriggerSmallShake()
    {
        m_fShakeTimer = 1f;
        m_fCurrentShakeForce = c_fSmallShakeForce;
    }

    public void TriggerBigShake()
    {
        m_fShakeTimer = 2f;
        m_fCurrentShakeForce = c_fBigShakeForce;
    }

    public void TriggerCustomShake(float force, float duration)
    {
        m_fShakeTimer = duration;
        m_fCurrentShakeForce = force;
    }

    public void TriggerWobble()
    {
        m_fWobbleTimer = 1f;
    }

}
