/*
 * Spins a gatling barrel with a counter-rotating blurred overlay. A normalized speed from 0 to 1
 * is raised by Spin and decays in Update. Spin must be called every frame to keep accelerating.
 * Update consumes the m_isSpinning flag each frame, so a missed call starts deceleration. Speed
 * scales the rotation rate (m_topSpeed degrees per second at full speed) and the overlay's alpha.
 * The overlay is shown only while speed is above zero.
 */
using UnityEngine;

public class GunGatlingSpin : MonoBehaviour
{
    public GameObject m_barrel;
    public GameObject m_blurredOverlay;
    public Renderer   m_blurredOverlayRenderer;
    public float      m_accelRate = 8.0f;
    public float      m_decelRate = 2.0f;
    public float      m_topSpeed = 1200.0f;
    public float      m_blurSpeed = 800.0f;

    bool      m_isSpinning = false;
    float     m_speed = 0.0f;
    float     m_angle = 0.0f;
    float     m_blurAngle = 0.0f;
    Quaternion m_initialRot;
    Quaternion m_initialBlurRot;
    Color m_blurCol;

    void Awake()
    {
        // There are no null checks here, so all four references must be assigned before Awake.
        m_blurredOverlay.SetActive(false);
        m_initialRot = m_barrel.transform.localRotation;
        m_initialBlurRot = m_blurredOverlay.transform.localRotation;
        m_blurCol = m_blurredOverlayRenderer.material.color;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        // This is sampled before this frame's deceleration. The overlay therefore switches off one
        // frame after speed reaches 0.
        bool isVisible = m_speed > 0.0f;

        if (isVisible)
        {
            // Apply spin to the barrel.
            m_angle += (deltaTime * m_speed) * m_topSpeed;
            // This wraps only once per frame. That is enough while a frame's turn stays under
            // 360°, for example 1200 °/s × 0.016 s ≈ 19°.
            if (m_angle > 360.0f)
            {
                m_angle -= 360.0f;
            }
            m_blurAngle -= (deltaTime * m_speed) * m_topSpeed;
            if (m_blurAngle < 0.0f)
            {
                m_blurAngle += 360.0f;
            }
            m_barrel.transform.localRotation = m_initialRot * Quaternion.Euler(0, 0, m_angle);
            m_blurredOverlayRenderer.transform.localRotation = m_initialBlurRot * Quaternion.Euler(0, 0, m_blurAngle);
            m_blurCol.a = m_speed;
            m_blurredOverlayRenderer.material.color = m_blurCol;
        }

        // Update blurred overlay depending on speed.
        bool shouldBeActive = m_speed > 0.0f;
        if (m_blurredOverlay.activeInHierarchy != shouldBeActive)
        {
            m_blurredOverlay.SetActive(shouldBeActive);
        }

        // Apply de-acceleration if we are not being told to spin.
        if (!m_isSpinning)
        {
            // With the default decel rate of 2, full speed drops to zero in 0.5 s. The default
            // accel rate of 8 in Spin reaches full speed in 0.125 s.
            m_speed = Mathf.Clamp01(m_speed - (deltaTime * m_decelRate));
        }
        m_isSpinning = false;
    }

    public void Spin(float fTimeStep)
    {
        m_isSpinning = true;
        // fTimeStep comes from the caller, so acceleration depends on the step it passes rather
        // than on Time.deltaTime.
        m_speed = Mathf.Clamp01(m_speed + (fTimeStep * m_accelRate));
    }
}
