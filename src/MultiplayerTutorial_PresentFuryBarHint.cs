using UnityEngine;

/// <summary>
/// Shows the fury meter hint with a dimmed background and advances after a fixed timeout or the
/// base tap handling.
/// </summary>
public class MultiplayerTutorial_PresentFuryBarHint : BaseTutorial_WaitForTap
{
	// private variables
	TutorialHUD 	m_tutHud			= null;
	float 			m_startTime			= 0.0f;

	// exposed variables
	[SerializeField] string stringID 	= string.Empty;
	/// <summary>
	/// Not serialized, so the three-second timeout is always used regardless of inspector settings.
	/// </summary>
	float m_timeout 					= 3.0f;

    /// <summary>
    /// Stage logic - is executed when stage is entered by the tutorial parent.
    /// </summary>
	public override void OnEnter()
	{
		base.OnEnter();
		m_tutHud = Game.GetInstance().GetTutorialHUD();
		m_tutHud.ToggleFuryMeterTextBox(true, stringID);
        // The hole is placed at (-200, -200), the same position that OnExit passes when hiding it.
        m_tutHud.ToggleBackgroundWithHole(true, Vector2.one * -200.0f, ETutorialBackgroundHoleScale.Small);

		// Unscaled time lets the timeout run even when the time scale is zero.
		m_startTime = Time.unscaledTime;
	}

	/// <summary>
	/// Is called during update by parent tutorial.
	/// Stage logic.
	/// </summary>
	/// <param name="fTimeStep">Timestep of parent tutorial</param>
	/// <returns>True while stage needs to be active</returns>
	public override bool Process(float fTimeStep)
	{
		// With the default timeout, a start at 10.0s succeeds on the first frame at or after
		// 13.0s.
		if (Time.unscaledTime >= m_startTime + m_timeout)
			OnSucceeded ();

		return base.Process(fTimeStep);
	}

    /// <summary>
    /// Stage logic - is executed when stage is exited.
    /// </summary>
	public override void OnExit()
	{
		m_tutHud.ToggleFuryMeterTextBox(false, stringID);
        m_tutHud.ToggleBackgroundWithHole(false, Vector2.one * -200.0f, ETutorialBackgroundHoleScale.Small);
		base.OnExit ();
	}
}
