/*
 * Trails the player from behind a rotated pivot, facing the manager's look target. SwitchConfig
 * snapshots the working settings and names a destination. Each Process call advances an eased
 * blend between them, builds a goal at a set distance and pitch, then eases the stored position
 * and offset toward it. GetState returns what the last Process call wrote.
 */
using UnityEngine;

/// <summary>
/// Empty base for camera setting assets; the derived assets shown carry a serialized Config object.
/// </summary>
public class CameraDef : ScriptableObject
{
}

public class CameraDefDefault : CameraDef
{
    public CameraConfigDefault Config = new CameraConfigDefault();
}

[System.Serializable]
public class CameraConfigDefault
{
    public float LookAheadAsOrigin = 0f;
    public Vector3 Pivot = new Vector3(0, 10, 0);
    public float CamDist = 4.0f;
    public float CamPitch = 20.0f;
    public float FOV = 55;
    public float PosBlendRate = 6.0f;
    public float DirBlendRate = 1.5f;
    public float SplineLookAhead = 20.0f;
    public float ActionTrackingWeight = 1.0f;

    /// <summary>
    /// Writes into this instance and leaves c0 and c1 untouched; fLerp 0 gives c0's values and 1
    /// gives c1's.
    /// </summary>
    public void Lerp(CameraConfigDefault c0, CameraConfigDefault c1, float fLerp)
    {
        Pivot = Vector3.Lerp(c0.Pivot, c1.Pivot, fLerp);
        CamDist = Mathf.Lerp(c0.CamDist, c1.CamDist, fLerp);
        CamPitch = Mathf.Lerp(c0.CamPitch, c1.CamPitch, fLerp);
        FOV = Mathf.Lerp(c0.FOV, c1.FOV, fLerp);
        PosBlendRate = Mathf.Lerp(c0.PosBlendRate, c1.PosBlendRate, fLerp);
        DirBlendRate = Mathf.Lerp(c0.DirBlendRate, c1.DirBlendRate, fLerp);
        SplineLookAhead = Mathf.Lerp(c0.SplineLookAhead, c1.SplineLookAhead, fLerp);
        LookAheadAsOrigin = Mathf.Lerp(c0.LookAheadAsOrigin, c1.LookAheadAsOrigin, fLerp);
        ActionTrackingWeight = Mathf.Lerp(c0.ActionTrackingWeight, c1.ActionTrackingWeight, fLerp);
    }
    public void CopyFrom(CameraConfigDefault src)
    {
        Pivot = src.Pivot;
        CamDist = src.CamDist;
        CamPitch = src.CamPitch;
        FOV = src.FOV;
        PosBlendRate = src.PosBlendRate;
        DirBlendRate = src.DirBlendRate;
        SplineLookAhead = src.SplineLookAhead;
        LookAheadAsOrigin = src.LookAheadAsOrigin;
        ActionTrackingWeight = src.ActionTrackingWeight;
    }
};


public class CameraDefault : CameraBase
{
    public CameraDefDefault DefaultConfig;
    public CameraDefDefault ActiveConfig;

    private CameraState m_CurrentState;
    /// <summary>
    /// m_cfg is the blended set Process reads, m_cfgPrev is a copy taken at each switch, and
    /// m_cfgDest refers to the destination asset's config.
    /// </summary>
    private CameraConfigDefault m_cfg = new CameraConfigDefault();
    private CameraConfigDefault m_cfgPrev = new CameraConfigDefault();
    private CameraConfigDefault m_cfgDest = new CameraConfigDefault();

    /// <summary>
    /// Starting at 1 means no blend runs before the first SwitchConfig.
    /// </summary>
    private float m_fConfigLerp = 1.0f;
    private float m_fConfigLerpSpeed = 1.0f;

    private Vector3 m_vCamOfs = Vector3.zero;
    private Vector3 m_vCamPos = Vector3.zero;

    override public void Awake()
    {
        m_fConfigLerp = 1.0f;
        m_fConfigLerpSpeed = 1.0f;
        base.Awake();
    }

    public void SwitchConfig(CameraDefDefault cfg, float fBlendTime)
    {
        if (cfg == null)
        {
            cfg = DefaultConfig;
        }
        // Copying the blended values rather than the old destination lets a switch made mid-blend
        // continue from where the camera is.
        m_cfgPrev.CopyFrom(m_cfg);
        ActiveConfig = cfg;
        m_cfgDest = cfg.Config;

        m_fConfigLerp = 0;
        // Progress per second: a 0.5 s blend time gives 2, so the blend ends after 0.5 s of time
        // steps.
        m_fConfigLerpSpeed = 1.0f / fBlendTime;
    }

    override public void Process(float fTimeStep)
    {
        bool bFirstTick = (m_bActive && !m_bWasActive);

        if (m_fConfigLerp < 1.0f)
        {
            m_fConfigLerp = Mathf.Min(m_fConfigLerp + m_fConfigLerpSpeed * fTimeStep, 1.0f);
            // On the tick the camera becomes active, any running blend completes at once instead
            // of easing in.
            if (bFirstTick)
            {
                m_fConfigLerp = 1.0f;
            }
        }

        m_cfg.Lerp(m_cfgPrev, m_cfgDest, Mathf.SmoothStep(0.0f, 1.0f, m_fConfigLerp));

        Player player = Game.GetInstance().GetPlayer();

        // Target, goal position, offset
        Vector3 vTargetPos = player.GetPosition();

        Vector3 vLookTowardPos = m_Mgr.GetLookTowardsPos();
        // LookAheadAsOrigin 0 anchors on the player, 1 on the look target, 0.5 halfway.
        vTargetPos = Vector3.Lerp(vTargetPos, vLookTowardPos, m_cfg.LookAheadAsOrigin);

        Vector3 vLookAt = m_Mgr.GetLookTowardsPos();
        Vector3 vAimDir = vLookAt - player.GetPosition();
        // Flattening keeps the pivot rotation to yaw only.
        vAimDir.y = 0;
        vAimDir.Normalize();

        Quaternion qRot = Quaternion.LookRotation(vAimDir);

        // pivot pos
        vTargetPos += qRot * m_cfg.Pivot;

        Vector3 vCamGoalDir = (vLookAt - vTargetPos);
        vCamGoalDir.y = 0;
        vCamGoalDir.Normalize();
        // Goes CamDist back along the flattened target-to-pivot line, raises by tan(CamPitch)
        // times CamDist, then rescales to CamDist. With CamDist 4 and pitch 20 the raw offset is 4
        // across and 1.46 up, rescaled to about 3.76 across and 1.37 up.
        Vector3 vCamOfs = (-m_cfg.CamDist) * vCamGoalDir;

        vCamOfs.y = Mathf.Tan(Mathf.Deg2Rad * m_cfg.CamPitch) * m_cfg.CamDist;
        vCamOfs = vCamOfs.normalized * m_cfg.CamDist;

        Vector3 vCamPos = vTargetPos + vCamOfs;

        if (bFirstTick)
        {
            m_vCamOfs = vCamOfs;
            m_vCamPos = vCamPos;
        }
        else
        {
            // Rates are fractions per second capped at 1: at a 1/60 s step, DirBlendRate 1.5 moves
            // 2.5 percent per tick and PosBlendRate 6 moves 10 percent.
            float fBlend = Mathf.Min(1.0f, fTimeStep * m_cfg.DirBlendRate);
            m_vCamOfs = Vector3.Lerp(m_vCamOfs, vCamOfs, fBlend);

            fBlend = Mathf.Min(1.0f, fTimeStep * m_cfg.PosBlendRate);
            m_vCamPos = Vector3.Lerp(m_vCamPos, vCamPos, fBlend);
        }

        m_CurrentState.vPos = m_vCamPos;
        // The view faces back along the smoothed offset, not straight at the look target.
        m_CurrentState.qOrient = Quaternion.LookRotation(-m_vCamOfs);
        m_CurrentState.fFoV = m_cfg.FOV;
    }

    override public CameraState GetState()
    {
        return m_CurrentState;
    }
}
