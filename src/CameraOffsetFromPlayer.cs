/*
 * Fixes the camera to the player's frame: each tick it maps the blended camera and look-at offsets
 * from player space to world space, aims from one to the other, applies roll and sets the field of
 * view. Settings switches blend from a snapshot of the current values, eased with SmoothStep.
 */
using UnityEngine;

public class CameraOffsetFromPlayer : CameraBase
{
	public CameraDefOffsetFromPlayer DefaultConfig;
	public CameraDefOffsetFromPlayer ActiveConfig;

	private CameraConfigOffsetFromPlayer m_cfg = new CameraConfigOffsetFromPlayer();
	private CameraConfigOffsetFromPlayer m_cfgPrev = new CameraConfigOffsetFromPlayer();
	private CameraConfigOffsetFromPlayer m_cfgDest = new CameraConfigOffsetFromPlayer();
	
	private float m_fConfigLerp = 1.0f;
	private float m_fConfigLerpSpeed = 1.0f;

	private Vector3 m_vCamOfs = Vector3.zero;
	private Vector3 m_vCamPos = Vector3.zero;

	private CameraState m_CurrentState;

	public override void Awake()
	{
		m_fConfigLerp = 1f;
		m_fConfigLerpSpeed = 1f;
		base.Awake();
	}

	public void SwitchConfig (CameraDefOffsetFromPlayer cfg, float fBlendTime)
	{
		if (cfg == null)
			cfg = DefaultConfig;

		m_cfgPrev.CopyFrom(m_cfg);

		ActiveConfig = cfg;
		m_cfgDest = cfg.Config;

		m_fConfigLerp = 0f;
		m_fConfigLerpSpeed = 1f / fBlendTime;
	}
	
	public override void Process(float fTimeStep)
	{
		// Inactive cameras skip the update, so the config blend pauses until the camera is active
		// again.
		if (!m_bActive) return;
	
		bool bSnapToTarget = m_bActive && !m_bWasActive;
		if (m_fConfigLerp < 1f)
		{
			m_fConfigLerp = Mathf.Min(m_fConfigLerp + (m_fConfigLerpSpeed * fTimeStep), 1f);
		
			if (bSnapToTarget)
				m_fConfigLerp = 1f;
		}

		m_cfg.Lerp(m_cfgPrev, m_cfgDest, Mathf.SmoothStep(0f, 1f, m_fConfigLerp));

		//	Work out exact position / orientation to render with

		Player player = Game.GetInstance().GetPlayer();;

		Quaternion qPlayerFacingDir = player.GetFacingDir();
		// Unit scale keeps offsets in world units; CamOffset (0, 10, 0) sits 10 units above the
		// player whatever its facing.
		Matrix4x4 m = Matrix4x4.TRS(player.GetTransform().position, qPlayerFacingDir, Vector3.one);

		m_vCamPos = m.MultiplyPoint3x4(m_cfg.CamOffset);
		m_vCamOfs = m.MultiplyPoint3x4(m_cfg.LookAtOffset);

		m_CurrentState.vPos = m_vCamPos;
		m_CurrentState.fRoll = m_cfg.RollAmount;
		m_CurrentState.qOrient = Quaternion.LookRotation(m_vCamOfs - m_vCamPos);
		// Multiplying on the right rolls about the camera's own view axis after the look rotation.
		m_CurrentState.qOrient *= Quaternion.AngleAxis(m_CurrentState.fRoll, Vector3.forward);
		m_CurrentState.fFoV = m_cfg.FOV;
	}
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}
}
