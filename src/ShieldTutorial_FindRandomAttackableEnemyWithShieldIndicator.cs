using UnityEngine;

/// <summary>
/// Tutorial stage that searches the HUD's threat indicators for one that can still be blocked and
/// passes it to the parent tutorial.
/// </summary>
public class ShieldTutorial_FindRandomAttackableEnemyWithShieldIndicator : PTTutorialStage
{
	HUDThreatIndicator m_ThreatIndicator = null;
	HUD m_hud;

    /// <summary>
    /// Stage logic - is executed when stage is entered by the tutorial parent.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

		m_hud = Game.GetInstance ().GetHUD ();
		m_ThreatIndicator = null;
    }

    /// <summary>
    /// Is called during update by parent tutorial.
    /// Stage logic.
    /// </summary>
    /// <param name="fTimeStep">Timestep of parent tutorial</param>
    /// <returns>True while stage needs to be active</returns>
    public override bool Process(float fTimeStep)
    {
		// search through threat indicators
		int numChildren = m_hud.m_ThreatIndicatorParent.transform.childCount;
		// With no indicators present the stage stays active and checks again on the next update.
		if (numChildren > 0) {
			for (int i = 0; i < numChildren; i++) {
				// Every child of the threat indicator parent is expected to carry a
				// HUDThreatIndicator.
				HUDThreatIndicator indicator = m_hud.m_ThreatIndicatorParent.transform.GetChild(i).GetComponent<HUDThreatIndicator>();

				if (indicator == null)
				{
					// A child without the component fails the stage, but the loop carries on
					// through the remaining children.
					OnFailed();
				}
				else if (indicator.IsStillBlockable())
				{
					// The loop does not stop after a match, so the last blockable indicator found
					// is the one that is kept.
					m_ThreatIndicator = indicator;
					((FB_BaseTutorial)m_parentTutorial).ThreatIndicator = m_ThreatIndicator; // create reference for this tutorial on behalf of all child-stages.

					
					OnSucceeded ();
				}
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
    }
}
