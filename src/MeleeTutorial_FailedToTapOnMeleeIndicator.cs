/*
 * Freezes game time on entry by setting the time scale to 0 and succeeds on its first step; this
 * stage doesn't restore the time scale.
 */
using UnityEngine;

public class MeleeTutorial_FailedToTapOnMeleeIndicator : PTTutorialStage
{     
    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();

        Time.timeScale = 0.0f;
    }

    public override bool Process(float fTimeStep)
    {
        OnSucceeded();

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
    }
    #endregion 
}
