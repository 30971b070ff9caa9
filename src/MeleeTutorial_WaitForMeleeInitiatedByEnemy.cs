using UnityEngine;

/// <summary>
/// Tutorial stage that succeeds when the parent tutorial's enemy forces a melee start, and fails if
/// that enemy dies first.
/// </summary>
public class MeleeTutorial_WaitForMeleeInitiatedByEnemy : PTTutorialStage
{
	bool					m_meleeHasBeenForcedInitiated;
	AttackableLargeEnemy	m_meleeUnit;

    /// <summary>
    /// Stage logic - is executed when stage is entered by the tutorial parent.
    /// </summary>
	public override void OnEnter()
	{
		m_meleeHasBeenForcedInitiated = false;

		// The parent must be a MeleeTutorial whose attackable object is an AttackableLargeEnemy,
		// otherwise the casts throw.
		m_meleeUnit = (AttackableLargeEnemy)(((MeleeTutorial)m_parentTutorial).AttackableObject);
		// The handler is never unsubscribed here, so entering the stage again adds another
		// subscription.
		m_meleeUnit.OnMeleeForceStart += OnForceInitiateMelee;

        base.OnEnter();
	}

	public override bool Process(float fTimeStep)
	{
		if (m_meleeHasBeenForcedInitiated) {
			OnSucceeded();
		}

		// Checked after success, so death on the same frame as the forced start also calls
		// OnFailed.
		if (m_meleeUnit.IsDead()) {
			OnFailed();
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


	/// <summary>
	/// Melee unit forces initiate.
	/// </summary>
	void OnForceInitiateMelee() {
		m_meleeHasBeenForcedInitiated = true;
	}

}
