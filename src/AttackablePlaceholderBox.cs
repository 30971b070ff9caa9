/*
 * Dies on any attack: OnAttacked goes straight to OnKilled, which spawns a pooled explosion one
 * unit up, shakes the camera, runs base kill handling and returns the object to the pool.
 */
using UnityEngine;

public class AttackablePlaceholderBox : AttackableObject
{
    public GameObject   m_ExplosionPrefab;

    public override void OnAttacked( AttackInfo atk )
    {
        OnKilled( atk );
    }

    public override void OnKilled( AttackInfo atk )
    {
        GameObject objEx    = PTPoolManager.AllocFromPool( m_ExplosionPrefab, PTPoolManager.EObjectType.FX );
        objEx.transform.position = transform.position + new Vector3(0.0f, 1.0f, 0.0f);

		Game.GetInstance().GetCameraManager().TriggerSmallShake();
        base.OnKilled( atk );

        PTPoolManager.ReturnToPool( gameObject );
    }
}
