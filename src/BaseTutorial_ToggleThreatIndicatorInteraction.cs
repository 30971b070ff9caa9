/*
 * Enables or disables tapping the player's threat indicator on entry and succeeds at once; this
 * stage does not reset the setting on exit.
 */
using UnityEngine;

public class BaseTutorial_ToggleThreatIndicatorInteraction : PTTutorialStage
{
	// Attributes
	[SerializeField]private bool m_enabled = true;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();

		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(m_enabled);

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
}
