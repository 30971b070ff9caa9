/*
 * Enables or disables the player's zoom through the game features on entry and succeeds at once.
 */
using UnityEngine;

public class ZoomTutorial_TogglePlayerZoomAbility : PTTutorialStage
{  
    // Attributes
    [SerializeField]private bool toggle = true;

    // Methods
    public override void OnEnter()
    {
        base.OnEnter();

		GameFeatures.GetInstance().SetZoomAvailability(toggle);

        OnSucceeded();
    }    
}
