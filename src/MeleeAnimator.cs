/*
 * Keeps a character on its Animator until a melee starts, then hands the same bone hierarchy to a
 * freshly created legacy Animation at a set melee origin, and back again afterwards. Awake records
 * every descendant transform as a MeleeTransform. Each switch snapshots their local poses, and
 * LateUpdate can pull the live pose toward that snapshot while m_fAnimModeBlend decays to zero.
 * SetMeleeOrigin must be called before SwitchToMelee, which moves the root there.
 */
using UnityEngine;
using System.Collections.Generic;

// Allows switching between Mecanim and Legacy animations for the purposes of
// executing the blended melee sequences

public class MeleeAnimator : MonoBehaviour
{
    protected ECharacterAnimMode m_eAnimMode;
    /// <summary>
    /// While above zero, LateUpdate blends toward the captured pose; only SwitchFromMelee(true)
    /// sets it above zero.
    /// </summary>
    protected float m_fAnimModeBlend = 0.0f;
    protected Animator m_Animator;
    protected Animation m_Animation;
    /// <summary>
    /// Decay per second, so a blend starting at 1 lasts about 0.67 seconds.
    /// </summary>
    protected float m_fBlendSpeed = 1.5f;

    private Vector3 m_vPreMeleePos;
    private Vector3 m_vMeleeOriginPos;
    private Quaternion m_qMeleeOriginRotation;
    
    /// <summary>
    /// One entry per descendant, built once in Awake; children added later are not tracked.
    /// </summary>
    private List<MeleeTransform> m_Transforms = new List<MeleeTransform>();

    public virtual void Awake()
    {
        // An Animator component is required, since it is enabled here without a null check.
        m_Animator = GetComponent<Animator>();
        m_Animation = GetComponent<Animation>();
        if (m_Animation == null)
        {
            m_Animation = gameObject.AddComponent<Animation>();
        }
        m_eAnimMode = ECharacterAnimMode.Mecanim_Shooting;
        m_Animation.enabled = false;
        m_Animator.enabled = true;
        BuildTransformList(transform);
    }

    public void SetMeleeOrigin(Vector3 vPos, Quaternion qRot)
    {
        m_vMeleeOriginPos = vPos;
        m_qMeleeOriginRotation = qRot;
    }

    public virtual Animation SwitchToMelee()
    {
        // Flushing first gives the melee clips a fresh Animation with no leftover clips. Capturing
        // before the root moves snapshots the pre-melee bone pose.
        FlushAnimations();
        CaptureTransforms();
        m_vPreMeleePos = transform.localPosition;
        transform.localPosition = m_vMeleeOriginPos;
        transform.localRotation = m_qMeleeOriginRotation;
        m_eAnimMode = ECharacterAnimMode.Legacy_Melee;
        m_Animator.enabled = false;
        m_Animation.enabled = true;
        m_fAnimModeBlend = 0.0f;
        return m_Animation;
    }

    public void FlushAnimations()
    {
        // Destroying and re-adding drops every clip; any Animation reference obtained earlier
        // through GetAnimation no longer refers to the new component.
        DestroyImmediate(m_Animation);
        m_Animation = gameObject.AddComponent<Animation>();
    }

    public Animation GetAnimation()
    {
        return m_Animation;
    }

    public void SwitchFromMelee(bool bWithBlend = false)
    {
        // The snapshot holds the last melee pose, so with blending the Animator's pose is eased
        // away from it.
        CaptureTransforms();
        m_eAnimMode = ECharacterAnimMode.Mecanim_Shooting;
        m_Animator.enabled = true;
        m_Animation.enabled = false;
        m_fAnimModeBlend = bWithBlend ? 1.0f : 0.0f;
    }

    public Vector3 GetMeleeOrigin()
    {
        return m_vMeleeOriginPos;
    }

    public Vector3 GetPreMeleePos()
    {
        return m_vPreMeleePos;
    }

    public virtual void Update()
    {

    }

    public virtual void LateUpdate()
    {
        // Runs after animation evaluation, so it overrides this frame's pose. At 60 fps the first
        // frame uses weight 1, which snaps to the snapshot, the next uses 0.975, and so on until
        // the weight reaches zero.
        if (m_fAnimModeBlend > 0.0f)
        {
            for (int i = 0; i < m_Transforms.Count; i++)
            {
                MeleeTransform meleet = m_Transforms[i];
                Transform t = meleet.t;

                float fWeight = m_fAnimModeBlend;
                t.localScale = Vector3.Lerp(t.localScale, meleet.localScale, fWeight);
                t.localRotation = Quaternion.Slerp(t.localRotation, meleet.localRotation, fWeight);
                t.localPosition = Vector3.Lerp(t.localPosition, meleet.localPosition, fWeight);
            }

            m_fAnimModeBlend -= Time.deltaTime * m_fBlendSpeed;
        }
    }

    private void CaptureTransforms()
    {
        for (int i = 0; i < m_Transforms.Count; i++)
        {
            m_Transforms[i].Capture();
        }
    }

    private void BuildTransformList(Transform src)
    {
        // Depth-first over all descendants, excluding the root itself.
        for (int i = 0; i < src.transform.childCount; i++)
        {
            MeleeTransform tran = new MeleeTransform();
            Transform child = src.GetChild(i);
                
            tran.t = child;
            tran.Capture();
            m_Transforms.Add(tran);

            BuildTransformList(child);
        }
    }
}
