using UnityEngine;

/// <summary>
/// Waits for the multiplayer melee warning to appear, then proceeds after a short delay.
/// </summary>
public class MultiplayerTutorial_WaitForMeleeWarning : PTTutorialStage
{
	/// <summary>
	/// Tutorial stage that waits for the multiplayer melee warning and succeeds a short delay after
	/// it first appears.
	/// </summary>
	HUD m_hud = null;

	[SerializeField] float m_delayAfterMeleeWarning = 0.3f; 	// wait this amount of time after the melee warning before proceeding (while showing the warning).
	/// <summary>
	/// -1 means the warning has not been seen yet.
	/// </summary>
	float m_meleeWarningStartTime = -1.0f;

   /// <summary>
   /// Stage logic - is executed when stage is entered by the tutorial parent.
   /// </summary>
   public override void OnEnter()
   {
      base.OnEnter();

		m_hud = Game.GetInstance ().GetHUD ();
      m_meleeWarningStartTime = -1.0f;
   }

   /// <summary>
   /// Is called during update by parent tutorial.
   /// Stage logic.
   /// </summary>
   /// <param name="fTimeStep">Timestep of parent tutorial</param>
   /// <returns>True while stage needs to be active</returns>
   public override bool Process(float fTimeStep)
   {
		if (m_hud.IsMultiplayerMeleeWarningVisible ()) {
			if (m_meleeWarningStartTime == -1.0f) {
				// Real time since startup, so the delay is measured even when the time scale is
				// zero.
				m_meleeWarningStartTime = Time.realtimeSinceStartup;
			}

			// Always true at this point, because the line above has just set the start time.
			if (m_meleeWarningStartTime != -1.0f) {
				float d = (Time.realtimeSinceStartup - m_meleeWarningStartTime);
				// With the default 0.3, a warning first seen at 5.0s lets the stage succeed from
				// 5.3s onward.
				if (d >= m_delayAfterMeleeWarning) {
					OnSucceeded ();
				}
				else {
					Debug.Log ("Waiting for delay...");
				}
			}
		} else {
			Debug.Log ("Waiting for HUD...");
		}
		
		return GetStageIsCompleted();
   }
}
