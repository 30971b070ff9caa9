using UnityEngine;

/// <summary>
/// Tutorial stage that freezes the game and shows the enemy-initiated melee warning until the
/// player taps during melee.
/// </summary>
public class MeleeTutorial_WarningAboutMeleeInitiatedByEnemy : PTTutorialStage
{
	// exposed variables
	[SerializeField] string m_WarningStringID				= string.Empty;

	// private variables.
	bool m_bDidResumeTap		= false;
	MeleePlayer m_meleePlayer;

    /// <summary>
    /// Stage logic - is executed when stage is entered by the tutorial parent.
    /// </summary>
	public override void OnEnter()
	{
		base.OnEnter();

		PlayerWeaponControl.GetInstance().ForceHideCrosshairs();
		// A time scale of zero stops scaled gameplay while the warning is up; OnExit sets it back
		// to 1, not to any earlier value.
		Time.timeScale = 0.0f;

		m_bDidResumeTap 	= false;

		m_meleePlayer = Game.GetInstance().GetPlayer().GetMeleePlayer();
		// Cleared again in OnExit, so leaving the stage always releases the melee pause.
		m_meleePlayer.MeleeTutorialPause = true;
		// Subscribed on every enter and never removed here.
		m_meleePlayer.OnTapDuringMelee += OnResumeTap;

		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(true, m_WarningStringID);
		Game.GetInstance().GetTutorialHUD().ToggleAnimatedMeleeIndicatorAnim(true);

		// increase show count
		GameDataTutorials Tutorials = GameData.GetInstance().GetTutorials();
		// Counted on every enter, so each time the warning appears adds one.
		Tutorials.MeleeTutorial_EnemyInitiatedShowCount++;
	}

	public override bool Process(float fTimeStep)
	{
		if (m_bDidResumeTap) {
			OnSucceeded();
		} else {
			// do nothing while waiting
		}

		return GetStageIsCompleted();
	}

    /// <summary>
    /// Stage logic - is executed when stage is exited.
    /// </summary>
	public override void OnExit()
	{
		base.OnExit();

		Time.timeScale = 1.0f;
		Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty);
		Game.GetInstance().GetTutorialHUD().ToggleAnimatedMeleeIndicatorAnim(false);
		m_meleePlayer.MeleeTutorialPause = false;
	}

	void OnResumeTap() {
		m_bDidResumeTap = true;
	}
}
