using UnityEngine;

/// <summary>
/// A game camera under the CameraManager, known by m_CameraName. The manager processes only the
/// current one; on its first active tick m_bActive is set and m_bWasActive is not. A plain
/// CameraBase views from its own transform.
/// </summary>
public class CameraBase : MonoBehaviour
{
	private const float k_fDefaultFoV = 60.0f;

	public string m_CameraName = string.Empty;

	[HideInInspector]
	public bool m_bActive = false;
	[HideInInspector]
	public bool m_bWasActive = false;

	protected CameraManager m_Mgr;

	public virtual void Awake()
	{
		m_Mgr = GetComponentInParent<CameraManager>();
		if (m_Mgr != null)
		{
			m_Mgr.RegisterGameCamera(this);
		}
	}

	public virtual void Process(float fTimeStep)
	{
	}

	public virtual CameraState GetState()
	{
		CameraState state;
		state.vPos = transform.position;
		state.qOrient = transform.rotation;
		state.fFoV = k_fDefaultFoV;
		state.fRoll = 0.0f;
		return state;
	}
}
