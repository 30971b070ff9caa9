/*
 * Hands the projectile from the tutorial tank's main-weapon shot to the parent tutorial. OnEnter
 * subscribes OnShootShell to the weapon's shot event and clears the shot flag. The handler records
 * the shot and its projectile. Process then stores the projectile on the parent
 * ArtilleryShellTutorial and succeeds, or fails if the shot carried no projectile.
 */
using UnityEngine;

#region Artillery Shell Tutorial Implementation
public class ArtilleryShellTutorial : FB_BaseTutorial
{
    public Projectile     Projectile;
}

public class ArtilleryShellTutorial_FindProjectile : PTTutorialStage
{
    Projectile  m_projectile;
    bool        m_bProjectileShot;


    public override void OnEnter()
    {
        base.OnEnter();
        
        // The cast requires the attackable object to be an AttackableBurstaTank.
        if ( null != ((FB_BaseTutorial)m_parentTutorial).AttackableObject )
        {
            // look for its projectile object, and once it's found, store it up!
            ((AttackableBurstaTank) ((FB_BaseTutorial) m_parentTutorial).AttackableObject).GetMainWeapon().OnProjectileShot += OnShootShell;
        }
        
        m_bProjectileShot = false;
    }

    //-----------------------------------------------------------------
    public override bool Process(float fTimeStep)
    {
        // A shot with a null projectile fails the stage rather than waiting.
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


    //------------------------------------------------------------------------
    void OnShootShell(Projectile artilleryShell)
    {
        m_bProjectileShot = true;
        m_projectile      = artilleryShell;
    }
}

#endregion
