/*
 * Passes the stage if the parent tutorial's attackable object is still alive, and fails it
 * otherwise.
 */
using UnityEngine;

public class BaseTutorial_CheckAttackableObjectIsAlive : PTTutorialStage
{
	public override void OnEnter ()
	{
		base.OnEnter ();

		if (!(m_parentTutorial as FB_BaseTutorial).AttackableObject.IsDead ())
		{
			OnSucceeded ();
		}
		else
		{
			OnFailed ();
		}
	}
}
