/*
 * Applies the serialized flag to whether threat-indicator taps are allowed and succeeds inside
 * OnEnter, so Process only reports completion.
 */
using UnityEngine;

public class MeleeTutorial_ToggleMeleeIndicatorTap : PTTutorialStage
{
    [SerializeField] private bool meleeIndicatorTapEnabled = true;    
        
    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();

        Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled( meleeIndicatorTapEnabled );
        OnSucceeded();
    }

    public override bool Process(float fTimeStep)
    {
        return GetStageIsCompleted();
    }
    #endregion 
}
