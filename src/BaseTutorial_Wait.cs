/*
 * Succeeds once the timer exceeds fTimeToWait; the timer adds nothing while the game is paused.
 */
using UnityEngine;

public class BaseTutorial_Wait : PTTutorialStage
{  
	// Attributes
	[SerializeField] private float fTimeToWait = 2f;
	[SerializeField]private bool ignoreTimeScale = false;

	// Members
	private float fTimer = 0f;

	// Methods
	public override void OnEnter()
	{
        base.OnEnter();
        fTimer = 0f;
    }
    public override bool Process(float fTimeStep)
    {
        if( !Game.GetInstance().IsPaused() )
        {
			// Unscaled delta keeps the timer running while time scale is 0; otherwise the caller's
			// time step is used.
			if(ignoreTimeScale)
			{
				fTimer += Time.unscaledDeltaTime;
			}
			else
			{
				fTimer+= fTimeStep;
			}
        }

        if( fTimer > fTimeToWait )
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
