using UnityEngine;
using System;
using System.Linq;


/// <summary>
/// Provide functionailty to track a specific target that points
/// to some location or object in the world, and fires a specified number
/// of rounds at it, independant of the player's targeting.
/// </summary>
public class PlayerAttackBurstTarget
{
    private AttackableObjectReference m_objRef;
    private int m_numBursts;

    private string m_refID;

    public PlayerAttackBurstTarget(AttackableObjectReference objRef, int numBursts)
    {
        m_objRef = objRef;
        m_numBursts = numBursts;

        // For debugging purpose.
        if ((m_objRef != null) && (m_objRef.IsValid()) && (null != m_objRef.Attackable))
        {
            // Only set when the reference resolves at construction, so RefID can stay null for an
            // invalid or empty reference.
            m_refID = m_objRef.Attackable.name;
        }
    }

    public AttackableObjectReference AttackRef
    {
        get
        {
            return m_objRef;
        }
    }

    public int NumBursts
    {
        get
        {
            return m_numBursts;
        }
        set
        {
            m_numBursts = value;
        }
    }

    public string RefID {  get { return m_refID; } }

    /// <summary>
    /// Assumes AttackRef and its Attackable are non-null; no check is made here.
    /// </summary>
    public Vector3 GetPosition()
    {
        return m_objRef.Attackable.GetPosition();
    }
}
