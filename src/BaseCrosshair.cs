/*
 * Drives a pooled on-screen crosshair: SetState stores position, colour blend, overheat factor and
 * zoom value, and Update applies them every frame. While active, Update spins RotationParent when
 * Spin is set, at a speed that climbs toward a goal that drops and jitters as overheat rises, and
 * tints every image from the gradient. Once deactivated, SwitchOffBehaviour fades the alpha out
 * and hands the object back to PTPoolManager. OnReturnToPool clears the state so a reused instance
 * starts hidden and not spinning.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseCrosshair : PTPoolable
{
    public float m_fSpinUpDuration = 0.35f;
    public float m_maxRotSpeed = 1.4f;
    public float m_minRotSpeed = 0.3f;
    public float m_fRotAccel = 5f;
    public float m_fMaxRotJigger = 3f;
    public CanvasGroup m_CanvasGroup;
    public Image m_surroundWidget;

    public Image[] m_aImages;

    public bool Spin = false;
    public GameObject RotationParent;
    public Gradient m_Grad;

    public TextMeshProUGUI m_NoAmmoText;

    protected Vector3 m_vPos;
    protected bool m_bActive;
    protected bool m_bShowingSurround;
    protected float m_fAlpha;
    protected float m_fRot;
    protected float m_fRotSpeed;
    protected float m_fScale;
    protected float m_fColorLerp;
    protected float m_fOverheatFactor;
    protected float m_fZoomTimer;

    protected bool m_bSwitchingOff;

    protected float m_fOneOverSpinUpDuration = 1f;
    protected float m_fOffDelayTimer = 0.5f;


    void Awake()
    {
        // Cached reciprocal of the spin-up time, so Update can multiply by it instead of dividing
        // each frame.
        m_fOneOverSpinUpDuration = 1f / m_fSpinUpDuration;
    }

    public override void OnReturnToPool()
    {
        // Resets fade, spin and scale so a crosshair taken from the pool again starts invisible
        // and spins up from rest.
        m_bActive = false;
        m_bSwitchingOff = false;

        m_fAlpha = 0f;
        m_fRot = 0f;
        m_fRotSpeed = 0f;
        m_fScale = 0f;
        m_fOffDelayTimer = 0.5f;
    }

    public void SetState(bool bActive, Vector2 vPos, bool bShowSurroundNow, float fColorLerp, float fOverheatFactor, float fZoomTimer, string noAmmoID, bool deactivateImmediatly)
    {
        m_vPos.x = vPos.x;
        m_vPos.y = vPos.y;
        m_vPos.z = 0;
        m_bActive = bActive;
        m_fColorLerp = fColorLerp;
        m_fOverheatFactor = fOverheatFactor;
        m_fZoomTimer = fZoomTimer;

        // Kept true while inactive, so Update goes on tinting the images while the crosshair fades
        // out.
        m_bSwitchingOff = !bActive;


        m_bShowingSurround = bShowSurroundNow;
        if (m_surroundWidget != null)
        {
            m_surroundWidget.enabled = m_bShowingSurround;
        }

        if (m_NoAmmoText != null)
        {
            m_NoAmmoText.text = GameText.Get(noAmmoID);
        }

        if (deactivateImmediatly)
        {
            // Alpha is forced to zero, so the object goes back to the pool within this call
            // instead of fading.
            SwitchOffBehaviour(immediate: true);
        }
    }

    public virtual void Update()
    {
        if (Spin && m_bActive)
        {
            // Overheat 0 gives the max speed of 1.4 and overheat 1 the min of 0.3, so the
            // crosshair slows as it heats.
            float fGoalRotSpeed = Mathf.Lerp(m_maxRotSpeed, m_minRotSpeed, m_fOverheatFactor);
            // Speed rises by m_fRotAccel per second but never past the goal; at 5 it reaches 1.4
            // from rest in 0.28 s. If the goal falls below the current speed, the speed drops to
            // it at once.
            m_fRotSpeed = Mathf.Min(fGoalRotSpeed, m_fRotSpeed + m_fRotAccel * RealTime.deltaTime);

            // Add some overheat-induced jiggle to give some extra visual feedback:
            float maxJigger = Mathf.Lerp(0f, m_fMaxRotJigger, m_fOverheatFactor);
            float jigger = UnityEngine.Random.Range(-maxJigger, maxJigger);
            if (m_fRotSpeed == 0)
            {
                jigger = 0f;
            }

            // Speed is in half-turns per second: 1.4 gives 252 degrees per second, and subtracting
            // turns it clockwise.
            m_fRot -= RealTime.deltaTime * (m_fRotSpeed + jigger) * 180f;
        }
        else
        {
            m_fRot = 0;
        }

        if (RotationParent != null)
            RotationParent.transform.localRotation = Quaternion.Euler(0f, 0f, m_fRot);

        if (m_bActive)
        {
            this.transform.localPosition = m_vPos;

            m_fAlpha = Mathf.Min(1f, m_fAlpha + RealTime.deltaTime * m_fOneOverSpinUpDuration);
            m_fScale = Mathf.Min(1f, m_fAlpha + RealTime.deltaTime * m_fOneOverSpinUpDuration);

            // While active, the alpha and scale used below both follow the zoom timer given to
            // SetState.
            m_fAlpha = m_fScale = m_fZoomTimer;
        }
        else
        {
            // Runs every frame while inactive, fading the alpha until the object is pooled.
            SwitchOffBehaviour();
        }

        // Zoom-out from 3X original size to the natural size:
        float fZoom = 1f + (1f - PTMath.EaseIn(m_fScale)) * 2f;
        Vector3 vSc = new Vector3(fZoom, fZoom, fZoom);
        this.transform.localScale = vSc;

        m_CanvasGroup.alpha = m_fAlpha;
        if (m_bActive || m_bSwitchingOff)
        {
            Color color = m_Grad.Evaluate(m_fColorLerp);
            for (int i = 0; i < m_aImages.Length; i++)
            {
                m_aImages[i].color = color;
            }
            if (m_NoAmmoText != null)
            {
                // The no-ammo text appears only at the far end of the gradient, in the same colour
                // as the images.
                if (m_fColorLerp >= 1f)
                {
                    m_NoAmmoText.enabled = true;
                    m_NoAmmoText.color = color;
                }
                else
                {
                    m_NoAmmoText.enabled = false;
                }
            }
        }
    }

    public virtual void SwitchOffBehaviour(bool immediate = false)
    {
        if (immediate)
            m_fAlpha = 0f;

        // Fades at 4 per second, so a fully visible crosshair is gone after 0.25 s.
        m_fAlpha -= RealTime.deltaTime * 4f;
        if (m_fAlpha <= 0f)
        {
            PTPoolManager.ReturnToPool(this.gameObject);
        }
    }
}
