using UnityEngine;

/// <summary>
/// Tutorial stage that waits until the melee marker has stayed in the hit window for a set time
/// before letting the stage succeed.
/// </summary>
public class MeleeTutorial_WaitForMeleeBarToProgressBeforeAllowingTap : PTTutorialStage
{
	// exposed variables
	[SerializeField] string 	m_localisationTextId_HitZoneTapInfo;
	[SerializeField] float 		m_timeBeforeAllowingInputAfterMarkerReachedHitZone				= 0.5f; // seconds.
	float		m_fMarkerInHitZoneTimer 	= 0.0f;
	MeleePlayer m_meleePlayer = null;
	bool 		m_meleeBarHintVisible		= false;

    /// <summary>
    /// Stage logic - is executed when stage is entered by the tutorial parent.
    /// </summary>
	public override void OnEnter()
	{
		base.OnEnter();

		// make sure threat indicator to enter melee turned off until this tutorial is complete
		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(false);

		// reset timer.
		m_fMarkerInHitZoneTimer = 0.0f;
		m_meleePlayer = Game.GetInstance().GetPlayer().GetMeleePlayer();
		m_meleeBarHintVisible = false;
	}

    /// <summary>
    /// Is called during update by parent tutorial.
    /// Stage logic.
    /// </summary>
    /// <param name="fTimeStep">Timestep of parent tutorial</param>
    /// <returns>True while stage needs to be active</returns>
	public override bool Process(float fTimeStep)
	{
		if (m_meleePlayer.IsMeleeMarkerInHitWindow()) {
			// Unscaled time so the hold still counts if the time scale is zero; the timer is not
			// reset when the marker leaves the window, so time accumulates across passes.
			m_fMarkerInHitZoneTimer += Time.unscaledDeltaTime;
			
			// Shows the tap hint once, the first frame the marker enters the hit window.
			if (m_meleeBarHintVisible == false) {
				Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(true, m_localisationTextId_HitZoneTapInfo);
				m_meleeBarHintVisible = true;
			}

			// With the default 0.5, the marker must have been in the window for a total of half a
			// second before the stage succeeds.
			if (m_fMarkerInHitZoneTimer >= m_timeBeforeAllowingInputAfterMarkerReachedHitZone) {
				OnSucceeded();
			}
			
		}

		return GetStageIsCompleted();
	}

    /// <summary>
    /// Stage logic - is executed when stage is exited.
    /// </summary>
	public override void OnExit()
	{
		base.OnExit();
		// Re-enables tapping the threat indicator that was turned off on enter, on every exit
		// path.
		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(true);
	}
}
