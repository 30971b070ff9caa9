/*
 * Turns the HUD pause button on or off according to the serialized flag and succeeds within
 * OnEnter.
 */
using UnityEngine;

public class BaseTutorial_TogglePauseBtn : PTTutorialStage
{  
    // Attributes
    [SerializeField]private bool toggle = true;

    // Methods
    public override void OnEnter()
    {
        base.OnEnter();

        Game.GetInstance().GetHUD().GetPauseButton().ToggleButton(toggle);

        OnSucceeded();
    }    
}
