/*
 * Finds the attackable object the tutorial focuses on and stores it on the parent tutorial. An
 * object set through SetAttackableObject takes priority. Otherwise OnEnter looks up the first
 * active object with the configured ID once and fails at once if none is valid. Process succeeds
 * while the parent holds an object and fails after fTimeOut seconds of accumulated time steps.
 */
using System;
using UnityEngine;

public class BaseTutorial_FindAttackableObject : PTTutorialStage
{
	[SerializeField]string UnitID = String.Empty;
	[SerializeField]float fTimeOut = 10f;

	float m_fTimoutTimer = 0f;
	AttackableObject m_atkObj;

	public override void OnEnter()
	{
		base.OnEnter();
		m_fTimoutTimer = 0f;

		if (null == m_atkObj)
		{
			AttackableObjectReference reference = AttackableObjectManager.GetFirstActiveObjectRefWithID(UnitID);
			if (reference != null && reference.IsValid() == true)
			{
				(m_parentTutorial as FB_BaseTutorial).AttackableObject = reference.Attackable;
			}
			else
			{
				//if we can't find it..abort (note stage may not have been started if attackable has not yet been spawned
				OnFailed();
			}
		}
		else
		{
			(m_parentTutorial as FB_BaseTutorial).AttackableObject = m_atkObj;
		}
		
	}

	public override bool Process(float fTimeStep)
	{
		m_fTimoutTimer+=fTimeStep;
		if ((m_parentTutorial as FB_BaseTutorial).AttackableObject != null)
		{
			OnSucceeded();
		}
		else if (m_fTimoutTimer >= fTimeOut)
		{
			OnFailed();
		}
		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();
	}

	public void SetAttackableObjectID(string id)
	{
		UnitID = id;
	}
	public void SetAttackableObject(AttackableObject ao )
	{
		m_atkObj = ao;
	}

}
