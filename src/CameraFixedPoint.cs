/*
 * Aims from a fixed placed point, turning from its forward toward active hostiles. SetData picks
 * the point and, while the camera is showing, keeps the last state to fade out of. Process
 * alternates a waiting phase, which checks the action frustum after a delay, with a correction
 * phase easing the tracked direction to a new goal; ActionTrackingWeight mixes the result with the
 * point's forward.
 */
using UnityEngine;

public class CameraFixedPoint : CameraBase
{
    private CameraState m_CurrentState;

    private FixedPointCameraData m_Data;
    private Vector3 m_vActionDir;

    private float m_fBlendFromPrevRate = 0;
    private float m_fBlendFromPrevTimer = 0;
    private CameraState m_PrevState;

    public void SetData(FixedPointCameraData data, float fBlendtime)
    {
        if (data != m_Data && m_bActive)
        {
            m_bWasActive = false;
            if (fBlendtime > 0)
            {
                // A 0.5 s blend time gives rate 2, so the timer falls from 1 to 0 in half a
                // second; without a positive time the cut is instant.
                m_fBlendFromPrevRate = 1.0f / fBlendtime;
                m_fBlendFromPrevTimer = 1.0f;
                m_PrevState = m_CurrentState;
            }
        }

        m_Data = data;
        // Tracking restarts from the new point's forward, after that point's delay.
        m_vActionDir = m_Data.transform.forward;

        m_fLerpToActionDelay = m_Data.ActionTrackingDelay;
        m_fLerpToAction = 0;
    }

    private CameraActionFrustum m_ActionFrustum = new CameraActionFrustum();

    private float m_fLerpToAction = 0;  // 1 to 0
    private float m_fLerpToActionRate = 1.0f;
    private float m_fLerpToActionDelay = 0;
    private Vector3 m_vLerpToActionTarget = Vector3.zero;
    private Vector3 m_vLerpToActionSource = Vector3.zero;

    public override void Process(float fTimeStep)
    {
        if (!m_bActive)
        {
            return;
        }
        if (m_Data == null)
        {
            return;
        }

        // The delay counts down, and the frustum is checked, only while no correction is running.
        if (m_fLerpToAction <= 0)
        {
            m_fLerpToActionDelay = Mathf.Max(0, m_fLerpToActionDelay - Time.deltaTime);
            if (m_fLerpToActionDelay <= 0)
            {
                m_ActionFrustum.Process(m_Data.transform.position, m_Data.transform.forward, Time.deltaTime);
                Vector3 vGoal = m_ActionFrustum.GetTargetDir();

                // With no active hostiles the goal falls back to the point's own forward.
                if (m_ActionFrustum.GetNumActiveHostiles() == 0)
                {
                    vGoal = m_Data.transform.forward;
                }

                if (m_Data.ActionTrackingHorizOnly)
                {
                    vGoal.y = 0;
                }

                vGoal.Normalize();
                float fAngleErr = Mathf.Acos(Vector3.Dot(vGoal, m_vActionDir));

                // activates correction lerp
                if ((fAngleErr * Mathf.Rad2Deg) > 8)
                {
                    // Only goals more than 8 degrees off start a correction. With
                    // ActionTrackingRate 2 it runs at 0.7 per second, about 1.4 s, then waits 0.5
                    // s before the next check.
                    m_fLerpToAction = 1.0f;
                    m_fLerpToActionRate = 0.35f * m_Data.ActionTrackingRate;

                    m_vLerpToActionTarget = vGoal;
                    m_vLerpToActionSource = m_vActionDir;

                    m_fLerpToActionDelay = 1.0f / m_Data.ActionTrackingRate;  // don't lerp to action too often
                }
            }
        }
        else
        {
            float fLerpCurveValue = Mathf.SmoothStep(0, 1, m_fLerpToAction);
            // The weight falls from 1 to 0, so the direction starts on the source and ends on the
            // target.
            m_vActionDir = Vector3.Lerp(m_vLerpToActionTarget, m_vLerpToActionSource, fLerpCurveValue);
            m_vActionDir.Normalize();

            m_fLerpToAction = Mathf.Max(0, m_fLerpToAction - Time.deltaTime * m_fLerpToActionRate);
        }


        Vector3 vAimDir = m_vActionDir;

        Vector3 vCamFwd;
        // ActionTrackingWeight 0 keeps the point's forward; 1 follows the tracked direction fully.
        vCamFwd.x = Mathf.Lerp(m_Data.transform.forward.x, vAimDir.x, m_Data.ActionTrackingWeight);
        vCamFwd.y = Mathf.Lerp(m_Data.transform.forward.y, vAimDir.y, m_Data.ActionTrackingWeight);
        vCamFwd.z = Mathf.Lerp(m_Data.transform.forward.z, vAimDir.z, m_Data.ActionTrackingWeight);

        if (m_Data.ActionTrackingHorizOnly)
        {
            vCamFwd.y = 0;
            // Rescales to the forward's horizontal length and restores its vertical part, so pitch
            // stays and only yaw changes.
            float fOldY = new Vector3(m_Data.transform.forward.x, 0, m_Data.transform.forward.z).magnitude;
            vCamFwd = fOldY * vCamFwd.normalized;
            vCamFwd.y = m_Data.transform.forward.y;
        }

        vCamFwd.Normalize();

        Vector3 vCamTarget = m_Data.transform.position + vCamFwd;

        m_CurrentState.vPos = m_Data.transform.position;
        m_CurrentState.qOrient = Quaternion.LookRotation(vCamTarget - m_CurrentState.vPos);
        m_CurrentState.fFoV = m_Data.FOV;

        if (m_fBlendFromPrevTimer > 0)
        {
            m_fBlendFromPrevTimer = Mathf.Max(0, m_fBlendFromPrevTimer - fTimeStep * m_fBlendFromPrevRate);
            // The weight falls from 1 to 0, starting fully on the previous state and ending on
            // this point's view.
            float fBlend = Mathf.SmoothStep(0, 1, m_fBlendFromPrevTimer);
            m_CurrentState.vPos = Vector3.Lerp(m_CurrentState.vPos, m_PrevState.vPos, fBlend);
            m_CurrentState.qOrient = Quaternion.Slerp(m_CurrentState.qOrient, m_PrevState.qOrient, fBlend);
            m_CurrentState.fFoV = Mathf.Lerp(m_CurrentState.fFoV, m_PrevState.fFoV, fBlend);
        }
    }

    public override CameraState GetState()
    {
        return m_CurrentState;
    }
}
