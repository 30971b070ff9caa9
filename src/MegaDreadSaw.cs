/*
 * Spins a saw disc at a speed that ramps up while the linked large enemy is in melee or able to
 * enter it, and ramps down otherwise. Above a speed threshold it swaps the solid disc for a
 * blurred one. Both discs share one accumulated angle, so the swap keeps the orientation
 * continuous.
 */
using UnityEngine;

public class MegaDreadSaw : MonoBehaviour
{
    public AttackableLargeEnemy m_largeEnemy;

    public GameObject m_disc;
    public GameObject m_blurredDisc;

    private float m_speed;
    private float m_angle;

    public float m_idleSpinSpeed = 720.0f;
    public float m_maxSpinSpeed = 2400.0f;

    public float m_blurSpinSpeedScale = 0.2f;
    public float m_blurSpeedThreshold = 0.8f;

    void LateUpdate()
    {
        bool melee = m_largeEnemy.IsInMeleeOrMeleeable();

        if (melee == true)
        {
            // m_speed is a normalized 0..1 value that moves 0.5 per second, so a full ramp takes
            // two seconds either way.
            m_speed = Mathf.Min(1.0f, m_speed + Time.deltaTime * 0.5f);
        }
        else
        {
            m_speed = Mathf.Max(0.0f, m_speed - Time.deltaTime * 0.5f);
        }

        bool blurred = m_speed > m_blurSpeedThreshold;
        // Each disc object is toggled only when its state differs, which leaves exactly one of the
        // two active.
        if (blurred != m_blurredDisc.activeSelf)
        {
            m_blurredDisc.gameObject.SetActive(blurred);
        }
        
        if(blurred == m_disc.activeSelf)
        {
            m_disc.gameObject.SetActive(!blurred);
        }

        if (blurred == true)
        {
            //Blurred Disc
            float idle = m_idleSpinSpeed;
            
            // The blurred disc turns slower than the real speed: at m_speed 1 with the defaults it
            // spins 2400 × 0.2 = 480 degrees per second.
            float spinSpeed = Mathf.Lerp(idle, m_maxSpinSpeed, m_speed) * m_blurSpinSpeedScale;
            m_angle += spinSpeed * Time.deltaTime;

            if (m_angle > 360.0f)
                m_angle -= 360.0f;

            m_blurredDisc.transform.localRotation =
                Quaternion.Euler(0, -m_angle, 0);
        }
        else
        {
            //Solid Disc
            float idle = m_idleSpinSpeed;

            // With the defaults, m_speed 0.5 gives Lerp(720, 2400, 0.5) = 1560 degrees per second.
            float spinSpeed = Mathf.Lerp(idle, m_maxSpinSpeed, m_speed);
            m_angle += spinSpeed * Time.deltaTime;

            if (m_angle > 360.0f)
                m_angle -= 360.0f;

            m_disc.transform.localRotation =
                Quaternion.Euler(0, -m_angle, 0);
        }
    }
}
