/*
 * Drives placement of the AR model and, once it is placed, touch manipulation of it. Each
 * LateUpdate, while placement is allowed, a plane-activation timer runs first, and then a
 * placement timer that only advances while the gazed-at point holds still. When the placement
 * timer expires, the model is placed and a cooldown starts. Otherwise, if the model is placed,
 * touches are routed to pinch/twist or single-finger handling. The progress getters expose both
 * timers normalised to 0–1.
 */
using UnityEngine;

public class PhotoModeAR_PlaneHitController : MonoBehaviour 
{
	private enum InteractionType
	{
		None,
		UpdateConstant,
		UpdateOnEnd
	}

	public Vector2 m_xLimit;
	public Vector2 m_yLimit;

	[SerializeField]
	private Transform m_modelProxyTransform;

	[SerializeField]
	private Transform m_currentGazedAtTransform;
	/// <summary>
	/// Last frame's gaze point, compared with the current one to judge whether the camera is
	/// stable.
	/// </summary>
	private Vector3 m_previousGazePosition = Vector3.zero;

	private bool m_planeFoundThisFrame;
	private float m_timeToActivatePlaneCounter;
	private float m_timeToPlaceItemCounter;

	[SerializeField]
	private float m_timeToActivatePlane = 0.5f;

	[SerializeField]
	private float m_timeToPlaceItem = 3f;

	[SerializeField]
	private float m_placementStabilityDelta = 0.1f;

	/// <summary>
	/// Set on placement; while it is set, the placement branch is skipped until the counter passes
	/// m_placementCoolDownTime.
	/// </summary>
	private bool m_placementCoolDown;
	private float m_placementCoolDownTimeCounter;
	[SerializeField]
	private float m_placementCoolDownTime = 2f;

	[SerializeField]
	private LayerMask m_layerMask;
	[SerializeField]
	private bool m_debugTest;

	private InteractionType m_interactionType;
	/// <summary>
	/// A value of -1 means no finger is being tracked for a drag.
	/// </summary>
	private int m_touchID = -1;

	/// <summary>
	/// Viewport-space offset from the touch to the model's projected position, captured when a drag
	/// begins.
	/// </summary>
	private Vector3 m_touchOffset = Vector3.zero;
	private PhotoModeAR m_photoModeAr;

	private bool m_touchManipulatedThisFrame;
	private bool m_touchManipulationActive;
	private float m_touchCooldownCounter;
	private float m_touchCooldownLimit = 0.5f;


	private void LateUpdate()
	{
		ArInteractionUpdate();
	}

	private void ArInteractionUpdate()
	{
		m_touchManipulatedThisFrame = false;

		// Fetched lazily, since the condition below dereferences this reference.
		if(m_photoModeAr == null)
		{
			SetPhotoModeArReference();
		}

		if(m_placementCoolDown)
		{
			m_placementCoolDownTimeCounter += Time.deltaTime;

			if(m_placementCoolDownTimeCounter > m_placementCoolDownTime)
			{
				m_placementCoolDown = false;
			}
		}

		// Placement timing runs only with no cooldown, no sharing or help panel, no demo playing,
		// and the model either unplaced or not visible.
		if(!m_placementCoolDown && 
			!UIScreen_KnightPhoto.s_sharingPanelActive &&
			!UIScreen_KnightPhoto.s_interactionHelpPanelActive &&
			!PhotoModeAR_DemoSequence.IsPlaying() &&
			(!m_photoModeAr.GetProxyTransformPlaced() ||
			!m_photoModeAr.IsKnightVisible()))
		{
			if(m_debugTest)
			{
				if(m_planeFoundThisFrame || m_debugTest)
				{
					//Tracking Plane
					m_timeToActivatePlaneCounter += Time.deltaTime;

					// The plane must count as tracked for more than m_timeToActivatePlane seconds
					// (0.5 by default) before stability timing starts.
					if(m_timeToActivatePlaneCounter > m_timeToActivatePlane)
					{
						if(IsCameraStable(m_previousGazePosition , m_currentGazedAtTransform.position))
						{
							m_timeToPlaceItemCounter += Time.deltaTime;

							// With the defaults, placement needs 0.5 s of activation plus more
							// than 3 s of continuous stability; any unstable frame resets the 3 s
							// count.
							if(m_timeToPlaceItemCounter > m_timeToPlaceItem)
							{
								m_timeToPlaceItemCounter = 0f;
								m_photoModeAr.SetProxyTransformPlaced(true);
								m_photoModeAr.SetModelScale_Small();

								Analytics.GetCastedInstance().RecordEvent_PhotoModeARKnightPlaced(m_timeToActivatePlaneCounter + m_timeToPlaceItemCounter) ;

								m_placementCoolDown = true;
							}
						}
						else
						{
							m_timeToPlaceItemCounter = 0f;
						}
					}
				}

				// Kept after the stability test, so next frame's test compares this frame's position with that frame's.
				m_previousGazePosition = m_currentGazedAtTransform.position;
			}
			else
			{
				// With m_debugTest off, both counters are held at zero, so both progress getters
				// report 0.
				m_timeToActivatePlaneCounter = 0f;
				m_timeToPlaceItemCounter = 0f;
			}
		}
		else
		{
			// Leaving placement mode resets both timers, so progress restarts from zero next time.
			m_timeToActivatePlaneCounter = 0f;
			m_timeToPlaceItemCounter = 0f;

			if(m_photoModeAr.GetProxyTransformPlaced() && 
				!UIScreen_KnightPhoto.s_sharingPanelActive &&
				!UIScreen_KnightPhoto.s_interactionHelpPanelActive &&
				!PhotoModeAR_ButtonInteractionMonitor.s_arKitButtonPressed)
			{
				ProcessTouch();
			}
		}

		// The active flag clears only after more than m_touchCooldownLimit (0.5 s) without
		// manipulation, so brief pauses between gestures keep it true.
		if(!m_touchManipulatedThisFrame)
		{
			m_touchCooldownCounter += Time.deltaTime;

			if(m_touchCooldownCounter > m_touchCooldownLimit)
			{
				m_touchManipulationActive = false;
			}
		}
		else
		{
			m_touchManipulationActive = true;
			m_touchCooldownCounter = 0f;
		}
	}

	public bool GetPlaneFoundThisFrame()
	{
		return m_planeFoundThisFrame;
	}

	public bool GetTouchManipulationActive()
	{
		return m_touchManipulationActive;
	}

	private void ProcessTouch()
	{
		if(m_modelProxyTransform != null &&
			Input.touchCount > 0)
		{
			// Exactly two touches mean pinch or twist; one touch, or three or more, go to
			// single-finger handling of touch 0.
			if(Input.touchCount == 2)
			{
				ProcessTouchRotationAndScale();
			}
			else
			{
				ProcessTouchMovement();
			}
		}
	}

	private void ProcessTouchRotationAndScale()
	{
		float scaleDelta = 0f;
		float rotateDelta = 0f;

		//-------------Pinch functionality      
		DetectTouchMovement.Calculate();
		
		// Measure pinch with distance delta.
		if (Mathf.Abs(DetectTouchMovement.pinchDistanceDelta) > 0f) 
		{
			scaleDelta = DetectTouchMovement.pinchDistanceDelta;
			m_touchManipulatedThisFrame = true;
		}
		
		// Measure twist with angle delta.
		if (Mathf.Abs(DetectTouchMovement.turnAngleDelta) > 0f) 
		{
			rotateDelta = DetectTouchMovement.turnAngleDelta;
			m_touchManipulatedThisFrame = true;
		}

		// The twist delta divided by 300 is a fraction of a full turn: a delta of 30 gives -0.1,
		// which is -36 degrees about Y.
		SetModelRotation(-rotateDelta/300f);

		// The pinch delta is scaled down to a normalised adjustment: a delta of 350 gives 0.1.
		m_photoModeAr.AdjustScaleNormalised(scaleDelta/3500f);
	}

	private void ProcessTouchMovement()
	{
		bool applyTouch = false;

		//Single Touch processing, in this case we are managing which finger is
		//allowed to touch the model
		Vector2 touchPosition =  Input.GetTouch(0).position;
		// Viewport coordinates run from 0 to 1 across the screen, independent of resolution.
		Vector3 touchViewportPosition = Camera.main.ScreenToViewportPoint(touchPosition);

		//Begin
		if(Input.GetTouch(0).phase == TouchPhase.Began)
		{
			//Have to store the finger ID for the touch that is in contact with the anchor (the model); 
			//releasing the touch with any other finger will not register
			m_touchID = Input.GetTouch(0).fingerId;

			Ray ray = Camera.main.ViewportPointToRay(touchViewportPosition);

			// A drag starts only if the touch ray hits a collider on m_layerMask within 10000
			// units.
			if(RaycastTest(ray))
			{
				m_interactionType = InteractionType.UpdateConstant;

				m_touchOffset = Camera.main.WorldToViewportPoint(m_modelProxyTransform.position);
				// The model's viewport point minus the touch point, so adding this back to later
				// touch positions keeps the model at the same place relative to the finger.
				m_touchOffset = m_touchOffset-touchViewportPosition;

				m_touchManipulatedThisFrame = true;
				applyTouch = true;
			}
			else
			{
				m_interactionType = InteractionType.None;

				m_touchOffset = Vector3.zero;
			}
		}

		if(Input.GetTouch(0).phase == TouchPhase.Moved)
		{
			// Moves by any finger other than the one that began the drag are ignored.
			if(m_touchID == Input.GetTouch(0).fingerId)
			{
				if(m_interactionType == InteractionType.UpdateConstant)
				{
					m_touchManipulatedThisFrame = true;
					applyTouch = true;
				}
			}
		}

		//End
		if(Input.GetTouch(0).phase == TouchPhase.Ended)
		{
			if(m_interactionType == InteractionType.UpdateOnEnd)
			{
				if(m_touchID == Input.GetTouch(0).fingerId)
				{
					applyTouch = true;
					m_touchID = -1;
				}
			}
		}

		if(applyTouch)
		{
			touchViewportPosition = Camera.main.ScreenToViewportPoint(touchPosition);
			touchViewportPosition = touchViewportPosition+m_touchOffset;
		}
	}

	private void SetModelRotation(float value)
	{
		Vector3 rotation = m_modelProxyTransform.rotation.eulerAngles;
		// The value is a fraction of a full turn: 0.25 adds 90 degrees.
		rotation.y += 360f * value;

		m_modelProxyTransform.eulerAngles = rotation;
	}
	
	public float GetNormalisedPlaneDetectionProgress()
	{
		// For example, 0.25 s into a 0.5 s window gives 0.5; the clamp holds the value at 1 once
		// the counter passes the limit.
		float returnValue = Mathf.Clamp01(m_timeToActivatePlaneCounter/m_timeToActivatePlane);

		return returnValue;
	}

	public float GetNormalisedItemPlacementProgress()
	{
		float returnValue = Mathf.Clamp01(m_timeToPlaceItemCounter/m_timeToPlaceItem);
		
		return returnValue;
	}

	private bool IsCameraStable(Vector3 previousPosition , Vector3 currentPosition)
	{
		// The comparison is strict, so a movement exactly equal to the delta counts as unstable.
		if(Vector3.Distance(previousPosition , currentPosition) < m_placementStabilityDelta)
		{
			return true;
		}

		return false;
	}

	public Transform GetPlaneGazeIntersectionTransform()
	{
		// Callers get null unless the plane flag is set for this frame.
		if(GetPlaneFoundThisFrame())
		{
			return m_currentGazedAtTransform;
		}

		return null;
	}

	private void SetPhotoModeArReference()
	{
		m_photoModeAr = FrontEnd.GetInstance().GetPhotoCapture().GetPhotoModeAR();
	}

	private bool RaycastTest(Ray ray)
	{
		// Any hit at all counts; the distance to the hit and which collider was hit are not
		// checked.
		RaycastHit[] raycastHit = Physics.RaycastAll(ray , 10000f , m_layerMask);

		if(raycastHit != null &&
			raycastHit.Length > 0)
		{
			return true;
		}

		return false;
	}

	private bool IsValidViewportPosition(Vector3 interactionPosition)
	{
		// The bounds are exclusive; .x of each limit is the lower bound and .y the upper.
		if(interactionPosition.x > m_xLimit.x && 
			interactionPosition.x < m_xLimit.y &&
			interactionPosition.y > m_yLimit.x && 
			interactionPosition.y < m_yLimit.y)
		{
			return true;
		}

		return false;
	}
}
