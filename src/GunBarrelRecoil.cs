/*
 * Kicks a barrel back along local z and returns it using a normalized timer that runs from 1 down
 * to 0 over m_duration.
 */
using UnityEngine;

public class GunBarrelRecoil : MonoBehaviour
{
    public GameObject m_barrel;
    public float m_distance = 1.0f;
    public float m_duration = 0.5f;

    float m_timer = 0.0f;
    Vector3 m_initialPos;

    void Awake()
    {
        if (m_barrel != null)
        {
            m_initialPos = m_barrel.transform.localPosition;
        }
    }

    void Update()
    {
        if (m_barrel != null && m_timer > 0.0f)
        {
            // The offset sin(timer·π)·m_distance is 0 at both ends and peaks at timer 0.5. The
            // frame where the timer hits 0 writes the rest position back.
            m_timer = Mathf.Max(0.0f, m_timer - (Time.deltaTime / m_duration));

            // Calculate recoil value.
            float recoil = Mathf.Sin(m_timer * Mathf.PI) * m_distance;

            // Move back by recoil amount.
            Vector3 pos = m_initialPos;
            pos.z += recoil;
            m_barrel.transform.localPosition = pos;
        }
    }

    public void Trigger()
    {
        // Triggers during the outward half (timer ≥ 0.5) are ignored.
        if (m_timer <= 0.0f)
        {
            m_timer = 1.0f;
        }
        else if (m_timer < 0.5f)
        {
            // Immediately restart recoil if already quite far through.
            m_timer = 1.0f - m_timer;
        }
    }
}
