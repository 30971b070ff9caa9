/*
 * Melee tutorial whose abort clears the tutorial HUD's holed background and tap prompt.
 */
using UnityEngine;

public class MeleeTutorial : FB_BaseTutorial
{
	#region FB_BaseTutorial Methods
	public override void OnAbort()
	{
		base.OnAbort();

		TutorialHUD tutorialHUD = Game.GetInstance().GetTutorialHUD();
		
		tutorialHUD.ToggleBackgroundWithHole( false, Vector2.zero, ETutorialBackgroundHoleScale.Big );
		tutorialHUD.ToggleTapOnMeleeIndicator(false);
	}
	#endregion 

    /// <summary>
    /// Set by the bar-interaction stage and read on success by the kill-check stage.
    /// </summary>
    public bool didShowMeleeBarInteractionHint = false;
}
