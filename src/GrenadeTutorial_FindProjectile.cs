/*
 * Waits for the secondary weapon of the parent's attackable small humanoid to fire, then hands the
 * fired projectile to the parent artillery-shell tutorial. OnEnter subscribes OnShootShell when an
 * attackable object exists. The callback records the shot and its projectile. Process succeeds if
 * a projectile arrived and fails if the shot carried null.
 */
using UnityEngine;

public class GrenadeTutorial_FindProjectile : PTTutorialStage
{
    private Projectile m_projectile;
    private bool m_bProjectileShot;

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();

        if ( null != ((FB_BaseTutorial)m_parentTutorial).AttackableObject )
        {
            ((AttackableSmallHumanoid)((FB_BaseTutorial)m_parentTutorial).AttackableObject).SecondaryWeapon.OnProjectileShot += OnShootShell;
        }

        m_bProjectileShot = false;
    }

    public override bool Process(float fTimeStep)
    {
        // Until the callback fires, neither branch runs and the stage stays open.
        if ( m_bProjectileShot && null != m_projectile )
        {
            ((ArtilleryShellTutorial)m_parentTutorial).Projectile = m_projectile;
            OnSucceeded();
        }
        else if ( m_bProjectileShot )
        {
            OnFailed();
        }

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
    }
    #endregion 

    #region Callbacks
    private void OnShootShell( Projectile artilleryShell)
    {
        m_bProjectileShot = true;
        m_projectile = artilleryShell;

    }
    #endregion
}
