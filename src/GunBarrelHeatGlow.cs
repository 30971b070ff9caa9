/*
 * Drives a heat glow on a gun barrel. Each Trigger raises a target heat by m_heatPerShot, capped
 * at m_heatCap. Update then moves the current heat toward that target quickly, and after that lets
 * it cool toward zero. The current heat sets both whether the glow renderer is shown and its
 * alpha.
 */
using UnityEngine;

public class GunBarrelHeatGlow : MonoBehaviour
{
    public Renderer m_glow;
    public float m_heatPerShot = 1.0f;
    public float m_heatCap = 1.5f;
    public float m_cooldownDuration = 4.0f;

    float m_heat = 0.0f;
    float m_targetHeat = 0.0f;
    Color m_initialCol;

    const float k_heatFadeUpRate = 6.0f;

    void Awake()
    {
        if (m_glow != null)
        {
            m_glow.gameObject.SetActive(false);
            m_initialCol = m_glow.material.color;
        }
    }

    void Update()
    {
        if (m_glow != null)
        {
            if (m_heat > 0.0f || m_targetHeat > 0.0f)
            {
                // Determine current heat.
                if (m_heat < m_targetHeat)
                {
                    // Heat rises at 6 per second. For example, with a target of 1 from zero heat,
                    // it arrives in about 0.17 s.
                    m_heat = Mathf.Min(m_targetHeat, m_heat + Time.deltaTime * k_heatFadeUpRate);

                    if (m_heat >= m_targetHeat)
                    {
                        // Once the target is reached it is cleared, so the else branch starts
                        // cooling. Cooling takes m_cooldownDuration seconds per unit of heat.
                        m_targetHeat = 0.0f;
                    }
                }
                else
                {
                    m_heat = Mathf.Max(0.0f, m_heat - (Time.deltaTime / m_cooldownDuration));
                }

                // Activate glow when heat > 0.
                bool shouldBeOn = m_heat > 0.0f;
                if (shouldBeOn != m_glow.gameObject.activeSelf)
                {
                    m_glow.gameObject.SetActive(shouldBeOn);
                }

                // Set the glow brightness.
                Color col = m_initialCol;
                // Alpha saturates at 1. With a cap of 1.5, the glow stays fully bright until heat
                // falls back below 1.
                col.a = Mathf.Clamp01(m_heat);
                m_glow.material.color = col;
            }
        }
    }

    public void Trigger()
    {
        m_targetHeat = Mathf.Clamp(m_heat + m_heatPerShot, 0.0f, m_heatCap);
    }
}
