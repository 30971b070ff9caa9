/*
 * Places the camera at the player's gun camera position facing the manager's look target, easing
 * both points toward their goals each tick, except on the first active tick, where they snap.
 */
using UnityEngine;

public class CameraGun : CameraBase
{
    private CameraState m_CurrentState;

    private Vector3 m_vLookAt = Vector3.zero;
    private Vector3 m_vCamPos = Vector3.zero;

    public float m_FieldOfView = 85;
    public float m_BlendRate = 8.0f;

    override public void Awake()
    {
        base.Awake();
    }

    override public void Process(float fTimeStep)
    {
        bool bFirstTick = (m_bActive && !m_bWasActive);

        // Target, goal position, offset
        Player player = Game.GetInstance().GetPlayer();
        Vector3 vCamPos = player.GetGunCameraPosition();

        Vector3 vLookAt = m_Mgr.GetLookTowardsPos();
        if (bFirstTick)
        {
            m_vLookAt = vLookAt;
            m_vCamPos = vCamPos;
        }
        else
        {
            // BlendRate 8 at a 1/60 s step moves each point about 13 percent per tick; the cap at
            // 1 makes a long step snap.
            float fBlend = Mathf.Min(1.0f, fTimeStep * m_BlendRate);
            m_vLookAt = Vector3.Lerp(m_vLookAt, vLookAt, fBlend);
            m_vCamPos = Vector3.Lerp(m_vCamPos, vCamPos, fBlend);
        }

        m_CurrentState.vPos = m_vCamPos;
        m_CurrentState.qOrient = Quaternion.LookRotation(m_vLookAt - m_vCamPos);
        m_CurrentState.fFoV = m_FieldOfView;
    }

    override public CameraState GetState()
    {
        return m_CurrentState;
    }
}
