/*
 * Sets the global time scale on entry and succeeds at once. Hide puts the scale back to 1 so a
 * stopped or slowed game runs again.
 */
using UnityEngine;

public class BaseTutorial_SetTimeScale : PTTutorialStage
{
	// Attributes
	[SerializeField] private float m_timeScale = 1f;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();
		Time.timeScale = m_timeScale;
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
		Time.timeScale = 1f;
	}
}
