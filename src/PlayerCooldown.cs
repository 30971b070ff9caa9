/*
 * Counts charges that callers spend and that refill one increment at a time as a timer drains in
 * Process. Init fills every charge and sets the drain rate. Each Process call made while
 * recharging with charges below the maximum runs the timer from 1 down to 0. It then adds the
 * increment, capped at the maximum, plays the recharge sound if one is set, and fires the ready
 * callback once the charges are full.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// The PlayerCooldown class implements a 'cooldown' mechanism and allows
/// for discharging and recharging over time.  It can be used to limit
/// player WeaponDefs or can be customized for other PowerUps which may be
/// time-limited.
/// 
/// It is not intended to  be used standalone.
/// 
/// </summary>
/// <see cref="PlayerWeaponDef"/> <see cref="PlayerPowerUpManager"/>
public class PlayerCooldown
{
    float m_fDuration;
    int m_iMaxCharges;
    float m_fRate;
    /// <summary>
    /// Fraction of the current charge's countdown still left, from 1 down to 0; it stays 0 until a
    /// countdown has started.
    /// </summary>
    float m_fTimer;
    int m_iCurrentCharges;
    int m_iChargeIncrement;
    bool m_isRecharging;
    float m_fPrimaryThreshold;
    float m_fSecondaryThreshold;

    bool m_isOverheated;

    Action m_CooldownReadyCallback;

    public string m_RechargeAudio = null;
    public Transform m_Parent = null;

    public PlayerCooldown()
    {
    }

    public Action Callback
    {
        get
        {
            return m_CooldownReadyCallback;
        }
        set
        {
            m_CooldownReadyCallback = value;
        }
    }

    public bool IsRecharging
    {
        get
        {
            return m_isRecharging;
        }
    }

    public bool IsOverheated
    {
        get
        {
            return m_isOverheated;
        }
    }

    public float PrimaryThreshold { get { return m_fPrimaryThreshold; } }
    public float SecondaryThreshold { get { return m_fSecondaryThreshold; } }


    public void Init(int iMaxCharges, float fCooldownTime, int iChargeIncr = 1, float primaryThreshold = 0.0f, float secondaryThreshold = 0.0f)
    {
        m_iMaxCharges = iMaxCharges;
        m_iCurrentCharges = iMaxCharges;
        m_fTimer = 0.0f;

        // The timer spans 1, so it drains in fCooldownTime seconds: 2 seconds gives a rate of 0.5,
        // and steps of 0.5 seconds then take four calls.
        m_fRate = (1.0f / fCooldownTime);

        m_iChargeIncrement = iChargeIncr;
        m_isRecharging = false;

        m_fPrimaryThreshold = primaryThreshold;
        m_fSecondaryThreshold = secondaryThreshold;
    }

    public void SetCooldownTime(float newTime)
    {
        // The timer is left as it is, so a countdown under way keeps its remaining fraction and
        // runs on at the new speed.
        m_fRate = (1.0f / newTime);
    }

    public void Process(float fTimeStep, bool isRecharging = true, bool isOverheated = false)
    {
        if (isRecharging && m_iCurrentCharges < m_iMaxCharges)
        {
            if (m_fTimer > 0)
            {
                m_fTimer -= fTimeStep * m_fRate;
                if (m_fTimer <= 0)
                {
                    m_fTimer = 1.0f;
                    m_iCurrentCharges = Mathf.Min(m_iMaxCharges, m_iCurrentCharges + m_iChargeIncrement);
                    if ((m_RechargeAudio != null) && m_Parent != null)
                    {
                        PTAudio.GetInstance().Play(m_RechargeAudio, m_Parent.position, false);
                    }
                }

                // Charges were below the maximum on entry, so this fires only on the call whose
                // refill fills them.
                if ((m_iCurrentCharges == m_iMaxCharges) && (m_CooldownReadyCallback != null))
                {
                    m_CooldownReadyCallback();
                }
            }
            else
            {
                // The call that finds the timer at 0 only starts a countdown, so time counts from
                // the next call.
                m_fTimer = 1.0f;
            }
        }

        // These only record the flags of the latest call; isOverheated plays no part in the
        // countdown.
        m_isRecharging = isRecharging;
        m_isOverheated = isOverheated;
    }

    public int GetNumCharges()
    {
        return m_iCurrentCharges;
    }

    public int GetMaxCharges()
    {
        return m_iMaxCharges;
    }

    public float GetTimerValue()
    {
        return m_fTimer;
    }

    public void ConsumeCharge()
    {
        if (m_iCurrentCharges > 0)
        {
            --m_iCurrentCharges;
        }
    }

    public void ConsumeCharges(int iCount)
    {
        if (m_iCurrentCharges >= iCount)
        {
            m_iCurrentCharges -= iCount;
        }
        else
        {
            // Asking for more than is left empties the charges: 2 charges less 3 leaves 0.
            m_iCurrentCharges = 0;
        }
    }


    public void SetAtLeastOneCharge()
    {
        if (m_iCurrentCharges <= 0)
        {
            m_iCurrentCharges = 1;
        }
    }

}
