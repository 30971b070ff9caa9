/*
 * When a collision occurs with an explosion prefab set, the bomb spawns a pooled explosion at its
 * own position facing its level forward direction. It can also trigger an area blast at its level,
 * then shakes the camera and destroys itself. With no prefab set, collisions do nothing.
 */
using UnityEngine;

public class RigidbodyBomb : MonoBehaviour
{
    public GameObject m_ExplosionPrefab;
    public bool m_AOEExplosionOnKilled; // should the tethered bomb destroy do blastAOE?
    public int m_iLevel = 1;

    private void OnCollisionEnter(Collision col)
    {
        if (null != m_ExplosionPrefab)
        {
            Vector3 vHitPos = transform.position;

            Vector3 vDir = transform.forward;
            // Flattening the forward vector keeps the explosion upright whatever the bomb's tilt.
            vDir.y = 0.0f;
            vDir.Normalize();
            Quaternion rRot = Quaternion.LookRotation(vDir);

            GameObject prj = PTPoolManager.AllocFromPool(m_ExplosionPrefab, PTPoolManager.EObjectType.FX, vHitPos, rRot);
            if (m_AOEExplosionOnKilled)
            {
                ExplosionPooled ExplosionPooled = prj.GetComponent<ExplosionPooled>();
                if (null != ExplosionPooled)
                {
                    ExplosionPooled.ApplyBlastAOE(transform.position, transform.position, m_iLevel);
                }
            }

            Game.GetInstance().GetCameraManager().TriggerSmallShake();

            Destroy(gameObject);
        }
    }
}
