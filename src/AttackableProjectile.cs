using UnityEngine;

/// <summary>
/// A simple component attached to a projectile game object -
/// it is invulnerable from attacks other than those specified by the user
/// </summary>
public class AttackableProjectile : AttackableObject
{
    public override AttackableLockType BaseType
    {
        get { return AttackableLockType.Projectile; }
    }

    /// <summary>
    /// The kill is forwarded to the Projectile component if one is present. The object then
    /// despawns at once, and base.OnKilled is never called.
    /// </summary>
    public override void OnKilled(AttackInfo atk)
    {
        Projectile projectileComp = this.GetComponent<Projectile>();
        if (null != projectileComp)
        {
            projectileComp.OnKilled( atk );
        }
        DespawnNow();
    }

}
