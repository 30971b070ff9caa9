/*
 * Succeeds on a primary button press once the stage has been shown for at least the minimum
 * display time. The time is measured in real time, so it still counts while time scale is 0.
 */
using UnityEngine;

public class BaseTutorial_WaitForTap : PTTutorialStage
{
    //Attributes
    [SerializeField] private float m_minimumDisplayTime = 1.2f;

	//Members
	float m_displayTime = float.MaxValue;

	// Methods
	public override void OnEnter()
	{
		base.OnEnter();
		m_displayTime = Time.realtimeSinceStartup;
	}

	public override bool Process(float fTimeStep)
	{
        float activeTime = Time.realtimeSinceStartup - m_displayTime;
        if (PTMouse.GetButtonDown(0) && activeTime >= m_minimumDisplayTime)
		{
            OnSucceeded();
		}
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}
}
