using UnityEngine;

/// <summary>
/// Tutorial stage that limits the opponent's fury meter relative to the player's, then completes at
/// once.
/// </summary>
public class MultiplayerTutorial_SetEnemyFuryConstraint : PTTutorialStage
{
	HUD m_hud = null; // get it in OnEnter.

	[Header("Keep enemy fury at level relative to player fury:")]
	[SerializeField] HUDFuryMeter.ConstraintMode m_constraint = HUDFuryMeter.ConstraintMode.KeepLessThan;
	[SerializeField] float m_fraction = 1.0f; 	// the ratio of the player's fury at which the constraint is applied.
	/// <summary>
	/// Given in percent; the default of 10 is passed on as 0.1.
	/// </summary>
	[SerializeField] float m_deltaPercent = 10.0f;

   public override void OnEnter()
	{
        base.OnEnter ();

		// Players who have already finished the multiplayer tutorial get no constraint; the stage
		// fails right away.
		if (GameData.GetInstance().GetTutorials().PlayerHasCompletedMultiplayerTutorial) {
			OnFailed();
			return;
		}
		
		m_hud = Game.GetInstance ().GetHUD ();
		m_hud.GetOpponentFuryMeter ().SetConstraints (m_constraint, m_hud.GetPlayerFuryMeter (), m_fraction, m_deltaPercent / 100f);
		OnSucceeded ();
	}
}
