/*
 * Fetches the melee indicator from the parent's attackable object, treated as a large enemy, and
 * stores it on the parent tutorial for later stages. The first Process decides at once: it
 * succeeds if an indicator was found and fails if none was.
 */
using UnityEngine;

public class MeleeTutorial_FindMeleeIndicator : PTTutorialStage
{
    private HUDThreatIndicator m_TreatIndicator;

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();
        m_TreatIndicator = null;

        if ( null != ((FB_BaseTutorial)m_parentTutorial).AttackableObject )
        {
            m_TreatIndicator = ((AttackableLargeEnemy)((FB_BaseTutorial)m_parentTutorial).AttackableObject).GetMeleeIndicator();
        }
    }

    public override bool Process(float fTimeStep)
    {
        if ( null != m_TreatIndicator )
        {
            ((FB_BaseTutorial)m_parentTutorial).ThreatIndicator = m_TreatIndicator;
            OnSucceeded();
        }
        else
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
}
