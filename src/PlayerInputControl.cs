/*
 * A single shared instance turns touch presses and per-frame polling into a touch state machine:
 * idle, single tap, double tap, single held and dual held. OnPress runs when a press is recognised
 * and decides which touch is primary or secondary. Process runs each frame to advance the tap
 * timer, detect releases, and engage the cannon through force touch or the right mouse button.
 * Every state change goes through SwitchState, which reports the old and new state to the callback
 * given to Init. Init should run before input arrives, since it sets the callback and the Idle
 * state and clears the touches.
 */
using UnityEngine;

public class PlayerInputControl
{
	/// <summary>
	/// Created lazily by GetInstance and kept for the program's lifetime, so touch state carries
	/// over until Init runs again.
	/// </summary>
	private static PlayerInputControl		m_instance = null;

	public delegate void OnTouchStateChanged(TouchState fromState, TouchState toState);


	// Touches
	TKTouch				m_primaryTouch;
	/// <summary>
	/// The touch from the most recent press; dual touch and right mouse take it as the secondary
	/// touch.
	/// </summary>
	TKTouch				m_currentTouch;
	TKTouch				m_secondaryTouch;
	OnTouchStateChanged m_touchStateChangedCallback;

	/// <summary>
	/// Unscaled seconds since the primary press. It tells a tap from a hold and bounds the
	/// double-tap window.
	/// </summary>
	float               m_touchTimer;
	/// <summary>
	/// Last state reported to the callback. SwitchState compares against it, so switching to the
	/// current state again reports nothing.
	/// </summary>
	TouchState          m_prevState;
	
	public TouchState	CurrentTouchState() { return m_currentState; }
	
	public TKTouch      PrimaryTouch { get { return m_primaryTouch; } }
	public TKTouch      SecondaryTouch { get { return m_secondaryTouch; } }
	/// <summary>
	/// True when each touch slot is either empty or released.
	/// </summary>
	public bool			AllTouchesLost { get { return (PrimaryTouch == null || PrimaryTouch.isReleased()) && (SecondaryTouch == null || SecondaryTouch.isReleased()); } }
	
	TouchState	m_currentState;
	
	//-------------------------------------------------------------------------
	public static PlayerInputControl GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = new PlayerInputControl();
		}

		return m_instance;
	}
	
	//-------------------------------------------------------------------------
	const float	DOUBLE_TAP_TIME_THRESHOLD = 0.5f;
	const float DOUBLE_TAP_DIST_SQUARED_WINDOWS = 30 * 30;
	

	//-------------------------------------------------------------------------
	[System.Diagnostics.Conditional("ENABLE_DEBUG_LOGGING")]
	private static void LogIfEnabled(string logMessage)
	{
	}
	
	//-------------------------------------------------------------------------
	public void Init(OnTouchStateChanged touchStateCallback)
	{
		m_touchStateChangedCallback = touchStateCallback;
		m_currentState = TouchState.Idle;
		
		m_prevState		= TouchState.Idle;
		
		m_touchTimer = 0.0f;
		m_primaryTouch = null;
		m_secondaryTouch = null;
		m_currentTouch = null;
	}
	
	//-------------------------------------------------------------------------
	public void OnPress(TKPressRecognizer rec)
	{
		m_currentTouch = rec.touch();
		
		// Touches are compared by reference, so a press counts as primary only when the recogniser
		// returns the same touch object.
		bool isPrimary = m_currentTouch == m_primaryTouch;
		
		switch (m_currentState)
		{
			case TouchState.Idle:
				{
					m_touchTimer = 0.0f;
					m_primaryTouch = m_currentTouch;
					SwitchState(TouchState.SingleTapActive);
				};
				break;
				
			case TouchState.SingleTouchHeld:
				{
					if (!isPrimary && PrimaryTouch.isReleased() == false)
					{
						EngageSecondary_DualTouch();
					}
				};
				break;

			case TouchState.SingleTapActive:
				{
					// A repeat press of the primary touch within 0.5 s becomes a double tap; a
					// later repeat restarts the tap timer instead.
					if (m_touchTimer < DOUBLE_TAP_TIME_THRESHOLD && isPrimary)
					{
						SwitchState(TouchState.DoubleTapActive);
					}
					else if (isPrimary)
					{
						m_touchTimer = 0.0f;
					}
					else if(!isPrimary && PrimaryTouch.isReleased() == false)
					{
						EngageSecondary_DualTouch();
					}
				};
				break;
				
				
			case TouchState.DoubleTapActive:
				{
					// Any new press during double tap will result in dual touch.
					// (note: we dont want the same touch to trigger being held)
					if (!isPrimary && PrimaryTouch.isReleased() == false)
					{
						EngageSecondary_DualTouch();
					}
				};
				break;
		};
			
	}

	//-------------------------------------------------------------------------
	void SwitchState(TouchState newState)
	{
		m_currentState = newState;
		
		if (m_prevState != m_currentState)
		{
			if (m_touchStateChangedCallback != null)
			{
				m_touchStateChangedCallback(m_prevState, m_currentState);
			}
			m_prevState = m_currentState;
		}
	}
	
	//-------------------------------------------------------------------------
	public void Process(bool isActive)
	{
		ProcessTouchInput(isActive);
	}

	//-------------------------------------------------------------------------
	void ProcessGamepadInput(bool isActive)
	{
		if(!isActive)
		{
			if (m_currentState != TouchState.Idle)
			{
				SwitchState(TouchState.Idle);
			}
			return;
		}

		switch (m_currentState)
		{
		case TouchState.SingleTapActive:
			{
				if (PrimaryTouch.isReleased())
				{
					// touch has been let goen, cancel this touch.
					SwitchState(TouchState.Idle);
				}

				m_touchTimer += Time.unscaledDeltaTime;
				if (m_touchTimer > DOUBLE_TAP_TIME_THRESHOLD && PrimaryTouch.isReleased() == false)
				{
					SwitchState(TouchState.SingleTouchHeld);
				}
			};
			break;
			
		case TouchState.DoubleTapActive:
			{
				if (SecondaryTouch.isReleased())
				{
					// Second tap on touch-screen has been let go, goto idle state.
					// (dist requirement is not checked as it doesn't make sense for multiple
					//  touches in same position)
					SwitchState(TouchState.Idle);
				}
			};
			break;
			
		case TouchState.DualTouchHeld:
			{
				if (SecondaryTouch.isReleased())
				{
					// Second touch has been let go, goto single touch held.
					SwitchState(TouchState.SingleTouchHeld);
				}
			};
			break;
			
		case TouchState.SingleTouchHeld:
			{
				if (PrimaryTouch.isReleased())
				{
					// Touch1 was let go, goto idle
					SwitchState(TouchState.Idle);
				}
			};
			break;
		};
	}
	
	//-------------------------------------------------------------------------
	void ProcessTouchInput(bool isActive)
	{

		if (isActive)
		{
			// Force touch engages the cannon only from a held single touch, with pressure input on
			// and a normalised force of at least 1. A right click engages it from any state. Both
			// need the primary cannon to be available.
			bool bCanFireSecondaryMouse = m_currentState == TouchState.SingleTouchHeld && PT.ControlsManager.State.TouchPressureActive();
			if (bCanFireSecondaryMouse && ForceTouchProcessor.GetNormForce >= 1.0f && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
			{
				EngageSecondary_ForceTouch();
			}

			if (Input.GetMouseButtonDown(1) && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
			{
				EngageSecondary_RightMouse();
			}
		}

		// Losing the active flag drops straight to Idle but leaves the stored touches in place.
		if(!isActive)
		{
			if (m_currentState != TouchState.Idle)
			{
				SwitchState(TouchState.Idle);
			}
			return;
		}

		switch (m_currentState)
		{
			case TouchState.SingleTapActive:
			{
				if (ForceTouchProcessor.ForceTouchActive && ForceTouchProcessor.GetNormForce >= 1.0f && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
				{
					EngageSecondary_ForceTouch();
				}

				// A released primary returns to Idle only after the 0.5 s window has passed, which
				// leaves time for a double-tap press.
				if(PrimaryTouch == null || PrimaryTouch.isReleased())
				{
					if(m_touchTimer > DOUBLE_TAP_TIME_THRESHOLD)
					{
						SwitchState(TouchState.Idle);
					}
				}

				// The timer advances only in this state. For example, a touch still down after 0.5
				// s becomes SingleTouchHeld.
				m_touchTimer += Time.unscaledDeltaTime;
				if (PrimaryTouch != null && m_touchTimer > DOUBLE_TAP_TIME_THRESHOLD && PrimaryTouch.isReleased() == false)
				{
					SwitchState(TouchState.SingleTouchHeld);
				}
			};
			break;

			case TouchState.DoubleTapActive:
			{
				// Double tap ends when the primary touch is released, and the primary slot is
				// cleared before going Idle.
				if (PrimaryTouch.isReleased())
				{
					// Second tap on touch-screen has been let go, goto idle state.
					// (dist requirement is not checked as it doesn't make sense for multiple
					//  touches in same position)
					m_primaryTouch = null;
					SwitchState(TouchState.Idle);
				}
			};
			break;

			case TouchState.DualTouchHeld:
			{
				if (PrimaryTouch == null || PrimaryTouch.isReleased() || SecondaryTouch == null || SecondaryTouch.isReleased())
				{
	
					// If the primary is gone, the secondary is promoted so that a finger still
					// held keeps a single hold. With no secondary, the most recent touch is used
					// instead.
					if (PrimaryTouch == null || PrimaryTouch.isReleased())
					{
						// prefer to keep the secondary touch active unless it's been released.
						// only allow transfer to primary if it's been released and current.
						if(SecondaryTouch != null)
						{
							m_primaryTouch = SecondaryTouch;
							m_secondaryTouch = null;
						}
						else
						{
							m_primaryTouch = m_currentTouch;
						}
					}
					else if (SecondaryTouch != null && SecondaryTouch.isReleased())
					{
						m_secondaryTouch = null;
					}

					if(PrimaryTouch == null)
					{
						// no active touch. goto idle
						SwitchState(TouchState.Idle);
					}
					else
					{
						// we have a live touch tap action. revert to SingleTouchHeld
						SwitchState(TouchState.SingleTouchHeld);
					}
				}
			};
			break;

			case TouchState.SingleTouchHeld:
			{
				if (PrimaryTouch != null)
				{
					if (PrimaryTouch.isReleased())
					{
						// Touch1 was let go, goto idle
						m_primaryTouch = null;
						SwitchState(TouchState.Idle);
					}
				}
				else
				{
					SwitchState(TouchState.Idle);
				}
			};
			break;
		};
	}

	//-------------------------------------------------------------------------
	public void EngageSecondary_DualTouch()
	{
		// Dual touch takes the newest press as the secondary touch and counts one dual-touch
		// cannon use.
		m_secondaryTouch = m_currentTouch;
		SwitchState(TouchState.DualTouchHeld);
		Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CannonUsesDualTouch);
	}
	//-------------------------------------------------------------------------
	void EngageSecondary_RightMouse()
	{
		m_secondaryTouch = m_currentTouch;
		SwitchState(TouchState.DualTouchHeld);
		Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CannonUsesDualTouch);
	}
	
	//-------------------------------------------------------------------------
	void EngageSecondary_ForceTouch()
	{
		// Force touch has no second finger, so the primary touch fills both slots. Releasing it
		// leaves DualTouchHeld for SingleTouchHeld, and Idle follows on the next frame.
		m_secondaryTouch = m_primaryTouch;
		SwitchState(TouchState.DualTouchHeld);
		Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Medium);
		Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CannonUsesForceTouch);
	}

}
