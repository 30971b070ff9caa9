using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the current game camera and puts its view on the main camera: blended from the previous
/// camera after a switch, zoomed, and shaken. Game cameras register themselves from below this
/// object; the first one registered is current until a switch.
/// </summary>
public class CameraManager : MonoBehaviour
{
	/// <summary>
	/// Distance along the player's spline to the look-towards point when the current camera has no
	/// config of its own.
	/// </summary>
	private const float k_fDefaultSplineLookAhead = 20.0f;

	/// <summary>
	/// Rate at which zoom closes on its target, per second; a larger step is capped at the target.
	/// </summary>
	private const float k_fZoomRate = 8.0f;

	/// <summary>
	/// How far an aim ray reaches.
	/// </summary>
	private const float k_fAimDistance = 1000.0f;

	public Camera m_MainCamera;

	private static CameraManager s_Instance = null;

	private List<CameraBase> m_Cameras = new List<CameraBase>();
	private CameraBase m_CurrentCamera = null;

	private CameraState m_LastState;
	private CameraState m_BlendFromState;
	private float m_fBlend = 0.0f;
	private float m_fBlendRate = 0.0f;

	private CameraShake m_Shake = new CameraShake();

	private float m_fZoom = 1.0f;
	private float m_fTargetZoom = 1.0f;
	private Vector2 m_vZoomPos = new Vector2(0.5f, 0.5f);
	private Vector2 m_vTargetZoomPos = new Vector2(0.5f, 0.5f);

	private Vector3 m_vLookTowardsPos = Vector3.zero;

	void Awake()
	{
		s_Instance = this;
	}

	void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	public static CameraManager GetInstance()
	{
		return s_Instance;
	}

	public Camera GetMainCamera()
	{
		return m_MainCamera;
	}

	public void RegisterGameCamera(CameraBase cam)
	{
		if (!m_Cameras.Contains(cam))
		{
			m_Cameras.Add(cam);
		}
		if (m_CurrentCamera == null)
		{
			m_CurrentCamera = cam;
			cam.m_bActive = true;
		}
	}

	public CameraBase FindGameCamera(string strName)
	{
		return m_Cameras.Find(c => c.m_CameraName == strName);
	}

	public CameraBase GetCurrentGameCamera()
	{
		return m_CurrentCamera;
	}

	/// <summary>
	/// An unknown name leaves the current camera in place. With a blend time above zero the view
	/// eases from where it was to the new camera over that many seconds.
	/// </summary>
	public void SwitchGameCamera(string strName, float fBlendTime)
	{
		CameraBase cam = FindGameCamera(strName);
		if (cam == null || cam == m_CurrentCamera)
		{
			return;
		}

		if (m_CurrentCamera != null)
		{
			m_CurrentCamera.m_bActive = false;
			m_CurrentCamera.m_bWasActive = false;
		}

		m_fBlend = 0.0f;
		if (fBlendTime > 0.0f && m_CurrentCamera != null)
		{
			m_BlendFromState = m_LastState;
			m_fBlend = 1.0f;
			m_fBlendRate = 1.0f / fBlendTime;
		}

		m_CurrentCamera = cam;
		m_CurrentCamera.m_bActive = true;
		m_CurrentCamera.m_bWasActive = false;
	}

	/// <summary>
	/// Drops any blend in progress and lets the current camera snap as on its first tick.
	/// </summary>
	public void SkipCameraBlend()
	{
		m_fBlend = 0.0f;
		if (m_CurrentCamera != null)
		{
			m_CurrentCamera.m_bWasActive = false;
		}
	}

	public void Process(float fTimeStep)
	{
		UpdateLookTowardsPos();

		if (m_CurrentCamera == null)
		{
			return;
		}

		m_CurrentCamera.m_bActive = true;
		m_CurrentCamera.Process(fTimeStep);
		m_CurrentCamera.m_bWasActive = true;

		CameraState state = m_CurrentCamera.GetState();
		if (m_fBlend > 0.0f)
		{
			// The weight on the previous view eases from 1 to 0 as the blend runs out.
			m_fBlend = Mathf.Max(0.0f, m_fBlend - fTimeStep * m_fBlendRate);
			float fWeight = Mathf.SmoothStep(0.0f, 1.0f, m_fBlend);
			state.vPos = Vector3.Lerp(state.vPos, m_BlendFromState.vPos, fWeight);
			state.qOrient = Quaternion.Slerp(state.qOrient, m_BlendFromState.qOrient, fWeight);
			state.fFoV = Mathf.Lerp(state.fFoV, m_BlendFromState.fFoV, fWeight);
		}
		m_LastState = state;

		float fZoomBlend = Mathf.Min(1.0f, fTimeStep * k_fZoomRate);
		m_fZoom = Mathf.Lerp(m_fZoom, m_fTargetZoom, fZoomBlend);
		m_vZoomPos = Vector2.Lerp(m_vZoomPos, m_vTargetZoomPos, fZoomBlend);

		m_Shake.Process(fTimeStep);

		m_MainCamera.transform.position = state.vPos + m_Shake.GetPositionOffset();
		m_MainCamera.transform.rotation = state.qOrient;
		// Zooming by z narrows the view so that z times less of it fills the screen.
		float fHalfFoV = Mathf.Atan(Mathf.Tan(state.fFoV * 0.5f * Mathf.Deg2Rad) / m_fZoom);
		m_MainCamera.fieldOfView = 2.0f * fHalfFoV * Mathf.Rad2Deg;
	}

	/// <summary>
	/// The point ahead of the player along their spline that the gameplay cameras look towards.
	/// </summary>
	public Vector3 GetLookTowardsPos()
	{
		return m_vLookTowardsPos;
	}

	private void UpdateLookTowardsPos()
	{
		Player player = (Game.GetInstance() != null) ? Game.GetInstance().GetPlayer() : null;
		if (player == null || player.GetSpline() == null || player.GetSplineTracker() == null)
		{
			return;
		}

		float fLookAhead = k_fDefaultSplineLookAhead;
		CameraDefault camDefault = m_CurrentCamera as CameraDefault;
		if (camDefault != null && camDefault.ActiveConfig != null)
		{
			fLookAhead = camDefault.ActiveConfig.Config.SplineLookAhead;
		}
		m_vLookTowardsPos = player.GetSpline().SampleAtDistance(player.GetSplineTracker().GetDistance() + fLookAhead).vPos;
	}

	/// <summary>
	/// A zoom of 1 or less means none. The screen position is kept as a fraction of the screen, and
	/// a zoom-out keeps the last one so the view eases back around it.
	/// </summary>
	public void ZoomInOn(Vector2 vScreenPos, float fZoom, bool bInstant)
	{
		m_fTargetZoom = Mathf.Max(1.0f, fZoom);
		if (fZoom > 1.0f)
		{
			m_vTargetZoomPos = new Vector2(vScreenPos.x / Screen.width, vScreenPos.y / Screen.height);
		}
		if (bInstant)
		{
			m_fZoom = m_fTargetZoom;
			m_vZoomPos = m_vTargetZoomPos;
		}
	}

	public float GetCurrentZoom()
	{
		return m_fZoom;
	}

	public Vector2 GetCurrentZoomPosition()
	{
		return m_vZoomPos;
	}

	/// <summary>
	/// The nearest shootable surface along the view ray under a screen position. False, with no
	/// point, when the ray hits nothing.
	/// </summary>
	public bool RaycastAimPos(Vector2 vScreenPos, out Vector3 vAimPos)
	{
		RaycastHit hit;
		bool bHit = Physics.Raycast(m_MainCamera.ScreenPointToRay(vScreenPos), out hit, k_fAimDistance, LayerHelper.PlayerShotLayerMask());
		vAimPos = hit.point;
		return bHit;
	}

	/// <summary>
	/// True when a sphere of the radius around the position is at least partly inside the main
	/// camera's view.
	/// </summary>
	public bool FrustumCheck(Vector3 vPos, float fRadius)
	{
		foreach (Plane plane in GeometryUtility.CalculateFrustumPlanes(m_MainCamera))
		{
			if (plane.GetDistanceToPoint(vPos) < -fRadius)
			{
				return false;
			}
		}
		return true;
	}

	public void InitPostFX()
	{
		PTMultiPostFX postFX = m_MainCamera.GetComponent<PTMultiPostFX>();
		if (postFX != null)
		{
			postFX.EnableEffect(PTPostFX.Bloom, PerformanceManager.BloomEnabled(false));
			postFX.EnableEffect(PTPostFX.LUT, PerformanceManager.ColorGradingEnabled(false));
		}
	}

	public void TriggerSmallShake()
	{
		m_Shake.TriggerSmallShake();
	}

	public void TriggerBigShake()
	{
		m_Shake.TriggerBigShake();
	}

	public void TriggerCustomShake(float fForce, float fDuration)
	{
		m_Shake.TriggerCustomShake(fForce, fDuration);
	}

	public void TriggerWobble()
	{
		m_Shake.TriggerWobble();
	}
}
