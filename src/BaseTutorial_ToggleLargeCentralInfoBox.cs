/*
 * Shows or hides the large central dialog with the given string ID on entry and succeeds at once.
 * Hide always closes the dialog, whichever way the stage set it.
 */
using UnityEngine;

public class BaseTutorial_ToggleLargeCentralInfoBox : PTTutorialStage
{
	// Attributes
	[SerializeField] private string StringID = string.Empty;
	[SerializeField] private bool visible = true;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(visible, StringID);
		OnSucceeded();
	}

	public override bool Process(float fTimeStep)
	{
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public override void Hide()
	{
		base.Hide();
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty);
	}
}
