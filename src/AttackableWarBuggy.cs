/*
 * Sends the war buggy's two front wheels flying when it is killed. Pooled wheel copies appear at
 * the front wheel positions, the real wheels are hidden, and the copies are pushed apart sideways.
 * Init shows the real wheels again.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

public class AttackableWarBuggy : AttackableGroundVehicle
{
    [SerializeField] private Disappearing_PoolObject m_wheelPrefab;
    [SerializeField] private Transform m_frontWheelLeft;
    [SerializeField] private Transform m_frontWheelRight;
    [SerializeField] private float m_ExplosionForceMultiplier = 2f;
    [SerializeField] private float m_explosionRandomMinFactor = 0.8f;
    [SerializeField] private float m_explosionRandomMaxFactor = 1.2f;

    public override AttackableLockType BaseType
    {
        get
        {
            // Targeting treats this vehicle as a fast ground mover.
            return AttackableLockType.GroundFastMover;
        }
    }

    protected override void Init(bool forceReinitMaterials = false)
    {
            // Passes false whatever the caller asked for, then shows the front wheels again after
            // OnKilled hid them.
            base.Init(false);

            m_frontWheelLeft.gameObject.SetActive(true);
            m_frontWheelRight.gameObject.SetActive(true);
        }

    public override void OnKilled(AttackInfo atk)
        {
        base.OnKilled(atk);

        // The wheel prefab needs a Rigidbody for the push below.
        var tyre1 = PTPoolManager.AllocFromPool(m_wheelPrefab.gameObject, PTPoolManager.EObjectType.FX);
        var tyre2 = PTPoolManager.AllocFromPool(m_wheelPrefab.gameObject, PTPoolManager.EObjectType.FX);

        tyre1.transform.position = m_frontWheelLeft.position;
        tyre1.transform.rotation = m_frontWheelLeft.rotation;

        tyre2.transform.position = m_frontWheelRight.position;
        tyre2.transform.rotation = m_frontWheelRight.rotation;

        m_frontWheelLeft.gameObject.SetActive(false);
        m_frontWheelRight.gameObject.SetActive(false);

        // A damage of 100 with a multiplier of 2 and factors of 0.8 to 1.2 gives a force of 160 to
        // 240.
        float explosionForce = UnityEngine.Random.Range(m_explosionRandomMinFactor, m_explosionRandomMaxFactor) * (m_ExplosionForceMultiplier*atk.Damage);

        // The left wheel is pushed to the buggy's left and the right wheel to its right.
        tyre1.GetComponent<Rigidbody>().AddForce(-transform.right*explosionForce);
        tyre2.GetComponent<Rigidbody>().AddForce(transform.right*explosionForce);
    }
}
