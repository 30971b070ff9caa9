/*
 * Moves a player along a game spline. RequestSpeed sets a target speed, and each Process call
 * applies it, handles delayed restarts from a pause, eases walk and animation speeds, steers
 * toward a point ahead on the spline and snaps height to it. Restarting from Pause waits until all
 * touches are lost and the player's unpause delay has passed. A standing-still timer runs while
 * paused and reports its total to ScoreData on the next moving request.
 */
using System;
using UnityEngine;

public class PlayerMovement
{
	private EPlayerMovementSpeed m_Speed = EPlayerMovementSpeed.Pause;

	private EPlayerMovementSpeed m_TargetSpeed = EPlayerMovementSpeed.Walk;

	/// <summary>
	/// Last speed other than Pause, used to resolve Unpause; it stays Pause until the first move.
	/// </summary>
	private EPlayerMovementSpeed m_PrevSpeed = EPlayerMovementSpeed.Pause;

	/// <summary>
	/// Speed queued while paused, which UpdateMoveOn promotes to m_TargetSpeed after the delay;
	/// Pause here means nothing is queued.
	/// </summary>
	private EPlayerMovementSpeed m_DelayTargetSpeed = EPlayerMovementSpeed.Pause;

	private Player m_Player;

	private Animator m_Animator;

	private Transform m_MainTransform;

	private float m_fCurAnimSpeed = 1f;

	private float m_fTargetAnimSpeed = 1f;

	private float m_fDirectionMultiplier = 1f;

	private float m_fCurWalkSpeed;

	private float m_fTargetWalkSpeed;

	private float m_fDelayTargetSpeedEnableTimer = 0.25f;

	private bool m_bPreparingMoveOn;

	private bool m_bWaitingToStopShootingToResumeSpeed;

	private float m_timeStandingStill;

	private bool m_standingStillTimerEnabled;

	private const float c_fSteeringTargetDistFowards = 5f;

	public PlayerMovement(Player plr)
	{
		m_Player = plr;
		m_MainTransform = plr.GetTransform();
		m_Animator = plr.GetAnimator();
	}

	/// <summary>
	/// From Pause a moving request is queued, not applied; any other request replaces the target at
	/// once and cancels a queued restart. For example, Run while paused waits in
	/// m_DelayTargetSpeed, while Pause while running takes effect on the next Process.
	/// </summary>
	public void RequestSpeed(EPlayerMovementSpeed eSpd)
	{
		if (m_Speed == EPlayerMovementSpeed.Pause && eSpd != EPlayerMovementSpeed.Pause)
		{
			m_bPreparingMoveOn = false;
			m_DelayTargetSpeed = eSpd;
		}
		else
		{
			m_bPreparingMoveOn = false;
			m_DelayTargetSpeed = EPlayerMovementSpeed.Pause;
			m_TargetSpeed = eSpd;
		}
		// A moving request ends a standing-still period, so the measured time is reported once and
		// the timer stops.
		if (eSpd != EPlayerMovementSpeed.Pause && m_standingStillTimerEnabled)
		{
			ScoreData.GetInstance().AddPlayerActualStopTime(m_timeStandingStill);
			m_standingStillTimerEnabled = false;
		}
	}

	public void SetDirection(float dir)
	{
		m_fDirectionMultiplier = dir;
	}

	protected float GetWalkSpeedValue(EPlayerMovementSpeed eSpd)
	{
		switch (eSpd)
		{
		case EPlayerMovementSpeed.Pause:
			return 0f;
		// SlowWalk and Walk share a blend value of 0.5 and differ only in animation speed.
		case EPlayerMovementSpeed.SlowWalk:
		case EPlayerMovementSpeed.Walk:
			return 0.5f;
		case EPlayerMovementSpeed.Run:
			return 1f;
		case EPlayerMovementSpeed.Sprint:
			return 1f;
		default:
			return 3f;
		}
	}

	protected float GetAnimSpeedValue(EPlayerMovementSpeed eSpd)
	{
		switch (eSpd)
		{
		case EPlayerMovementSpeed.Pause:
			return 1f;
		case EPlayerMovementSpeed.SlowWalk:
			return 0.5f;
		case EPlayerMovementSpeed.Walk:
			return 0.75f;
		case EPlayerMovementSpeed.Run:
			return 1f;
		case EPlayerMovementSpeed.Sprint:
			return 1.5f;
		default:
			return 3f;
		}
	}

	public bool IsMovingQuickly()
	{
		// Relies on enum declaration order: true for values declared after Walk, with Pause
		// excluded.
		return m_Speed > EPlayerMovementSpeed.Walk && m_Speed != EPlayerMovementSpeed.Pause;
	}

	public void Process(float fTimeStep)
	{
		if (m_TargetSpeed != m_Speed)
		{
			if (m_TargetSpeed == EPlayerMovementSpeed.Unpause)
			{
				m_TargetSpeed = m_PrevSpeed;
			}
			m_Speed = m_TargetSpeed;
			m_fTargetWalkSpeed = GetWalkSpeedValue(m_Speed);
			m_fTargetAnimSpeed = GetAnimSpeedValue(m_Speed);
			if (m_Speed != EPlayerMovementSpeed.Pause)
			{
				m_PrevSpeed = m_Speed;
			}
		}
		UpdateMoveOn(fTimeStep);
		UpdateMovement(fTimeStep);
		UpdateWaitingForStopShootingToMove();
		if (m_standingStillTimerEnabled && m_Speed == EPlayerMovementSpeed.Pause)
		{
			m_timeStandingStill += fTimeStep;
		}
	}

	private void UpdateMoveOn(float fTimeStep)
	{
		if (!m_Player.IsDead())
		{
			if (!m_bPreparingMoveOn)
			{
				// The countdown starts only with a queued speed, while stopped, once every touch
				// is lifted.
				if (m_DelayTargetSpeed != EPlayerMovementSpeed.Pause && m_Speed == EPlayerMovementSpeed.Pause && m_Player.InputController.AllTouchesLost)
				{
					m_bPreparingMoveOn = true;
					m_fDelayTargetSpeedEnableTimer = 0f;
				}
			}
			else
			{
				m_fDelayTargetSpeedEnableTimer += fTimeStep;
				if (m_fDelayTargetSpeedEnableTimer >= m_Player.m_UnPauseDelay)
				{
					m_TargetSpeed = m_DelayTargetSpeed;
					m_DelayTargetSpeed = EPlayerMovementSpeed.Pause;
					m_bPreparingMoveOn = false;
				}
			}
		}
	}

	private void UpdateMovement(float fTimeStep)
	{
		if (!m_Player.IsDead() && m_Player.GetState() != Player.EPlayerState.Melee)
		{
			GameSpline spline = m_Player.GetSpline();
			float distance = m_Player.GetSplineTracker().GetDistance();
			// Steering aims 5 units beyond the tracked distance.
			GameSplineSample gameSplineSample = spline.SampleAtDistance(distance + 5f);
			Debug.DrawLine(m_MainTransform.position, gameSplineSample.vPos, Color.cyan);
			SteerTowards(gameSplineSample.vPos, fTimeStep);
			// Each call closes fTimeStep * 1.5 of the gap; at a 0.02 s step that is 3%, so 0
			// toward 1 reaches about 0.45 after 20 steps.
			m_fCurWalkSpeed = Mathf.Lerp(m_fCurWalkSpeed, m_fTargetWalkSpeed, fTimeStep * 1.5f);
			m_fCurAnimSpeed = Mathf.Lerp(m_fCurAnimSpeed, m_fTargetAnimSpeed, fTimeStep * 1.5f);
			// Stopping is not eased: a zero walk target snaps both values so the player halts at
			// once.
			if (m_fTargetWalkSpeed == 0f)
			{
				m_fCurAnimSpeed = m_fTargetAnimSpeed;
				m_fCurWalkSpeed = m_fTargetWalkSpeed;
			}
			if (m_Player.GetState() == Player.EPlayerState.MPCutscene_Intro || m_Player.GetState() == Player.EPlayerState.MPCutscene_Outro)
			{
				m_Animator.speed = 1f;
			}
			else
			{
				m_Animator.speed = m_fCurAnimSpeed;
			}
			// The direction multiplier's sign carries into the blend parameter, so -1 gives a
			// negative WalkSpeed.
			m_Animator.SetFloat("WalkSpeed", m_fDirectionMultiplier * m_fCurWalkSpeed);
			Vector3 position = m_MainTransform.position;
			// Only height comes from the spline at the current distance; horizontal position is
			// kept.
			GameSplineSample gameSplineSample2 = spline.SampleAtDistance(distance);
			position.y = gameSplineSample2.vPos.y;
			m_MainTransform.position = position;
		}
	}

	private void SteerTowards(Vector3 vTarget, float fTimeStep)
	{
		Vector3 forward = m_MainTransform.forward;
		Vector3 normalized = (vTarget - m_MainTransform.position).normalized;
		float num = PTMath.XZAngleBetweenVectors(forward, normalized * m_fDirectionMultiplier);
		// The error is clamped at 45 degrees and squared with its sign kept, so small errors turn
		// gently: 22.5 degrees gives -0.5, squared -0.25, a turn of -62.5 degrees per second; 45
		// or more gives the full 250.
		float num2 = Mathf.Clamp((0f - num) / 45f, -1f, 1f);
		float num3 = num2 * Mathf.Abs(num2);
		float angle = 250f * num3 * fTimeStep;
		m_MainTransform.Rotate(new Vector3(0f, angle, 0f));
	}

	public void OnDeath()
	{
		m_Speed = (m_TargetSpeed = EPlayerMovementSpeed.HardPause);
		m_fCurAnimSpeed = 1f;
		m_Animator.speed = m_fCurAnimSpeed;
		m_Animator.SetTrigger("Dead");
	}

	public void PlaceOnSpline(int iStartPoint)
	{
		GameSpline spline = m_Player.GetSpline();
		int point = spline.ControlPointToRealPoint(iStartPoint);
		GameSplineSample gameSplineSample = spline.SampleAtPoint(point);
		// The direction is flattened so LookAt faces along the spline without pitching.
		gameSplineSample.vDir.y = 0f;
		gameSplineSample.vDir.Normalize();
		m_MainTransform.position = gameSplineSample.vPos;
		m_MainTransform.LookAt(gameSplineSample.vPos + gameSplineSample.vDir);
	}

	public void SetWaitingToStopShootingToResumeSpeed()
	{
		m_bWaitingToStopShootingToResumeSpeed = true;
	}

	private void UpdateWaitingForStopShootingToMove()
	{
		if (m_bWaitingToStopShootingToResumeSpeed && PlayerWeaponControl.GetInstance().State == WeaponControlState.Idle)
		{
			// Restores the last moving speed through the normal request path, so the
			// delayed-restart rules apply.
			RequestSpeed(EPlayerMovementSpeed.Unpause);
			m_bWaitingToStopShootingToResumeSpeed = false;
		}
	}

	public void SetTimeExpectedToStandStill(float timeExpectedToStandStill)
	{
		ScoreData.GetInstance().AddPlayerExpectedStopTime(timeExpectedToStandStill);
		m_timeStandingStill = 0f;
		m_standingStillTimerEnabled = true;
	}
}
