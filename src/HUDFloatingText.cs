/*
 * Pooled text that pops in and stays opaque for a second. It then fades over its last second and
 * returns itself to the pool after two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDFloatingText : PTPoolable
{
    public TextMeshProUGUI Label;

    private const float c_fDuration = 2;

    private float m_fTimer = c_fDuration;

    public void Init( string strText, Color col )
    {
        Label.color = col;
        Label.text = strText;
    }

    private void Update()
    {
        // The pulse phase runs from 1 to 0 over the first 0.25 s, and the scale peaks at 1.5 at
        // the midpoint, when the timer is 1.875.
        float fPulse = Mathf.Clamp( (m_fTimer - (c_fDuration - 0.25f)) * 4, 0, 1 );
        float fScale = 1 + Mathf.Sin(fPulse * 3.1415f) * 0.5f;
        transform.localScale = new Vector3(fScale, fScale, 1);

        m_fTimer -= Time.deltaTime;     

        Color col = Label.color;
        col.a = Mathf.Clamp(m_fTimer, 0, 1);

        Label.color = col;

        // Return to pool once expired.

        if (m_fTimer < 0)
        {
            PTPoolManager.ReturnToPool(gameObject);
        }
    }

    public override void OnReturnToPool()
    {
        // Init does not touch the timer, so this reset is what lets a reused label run its full
        // two seconds.
        m_fTimer = c_fDuration;
    }
}
