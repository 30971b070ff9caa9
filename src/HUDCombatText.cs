/*
 * Pooled floating damage number pinned to a world position. Each frame it is projected into canvas
 * space, offset by its own velocity and acceleration, faded near the end of its life, and returned
 * to the pool when the timer runs out. Init adds to the shown damage rather than replacing it, so
 * repeated calls on one instance show a running total.
 */
using UnityEngine;
using TMPro;

public class HUDCombatText : PTPoolable
{
    public enum Style
    {
        Default = 0,
        Melee = 1,
        RapidFire,
        CriticalStrike,
        ContinuousStream,
    }
    

    public TextMeshProUGUI Label;

    private Camera m_Cam;
    private HUD m_HUD;

    Vector2     m_vScreenOfs        = Vector2.zero;
    Vector2     m_vScreenVel        = Vector2.zero;
    Vector2     m_vScreenAcc        = Vector2.zero;

    private Vector3 m_vWorldPos;
    
    private bool m_bCrit = false;
    private float m_damage = 0;

    private float m_fDuration;
    private float m_fTimer;
    private float m_fCritBounce;

    private AttackableObject m_attackableObject;

    public override void OnAllocFromPool()
    {
        
    }

    public override void OnReturnToPool()
    {
        m_damage = 0;
        Label.fontSize = 38;
        m_fTimer = m_fDuration;
    }

    void Update()
    {
        // We need to update the screen position each frame.

        Vector3 vScreenCoords = m_Cam.WorldToScreenPoint(m_vWorldPos);
        Vector2 vCanvasCoords = m_HUD.ScreenCoordsToCanvasCoords(new Vector2(vScreenCoords.x, vScreenCoords.y));

        // Frame time is zeroed while the time scale is 0, so the text freezes in place during a
        // pause.
        float fUTime = Time.timeScale > 0 ? RealTime.deltaTime : 0;

        // The offset moves by last frame's velocity before acceleration is applied. For Default, a
        // velocity of 250 up with an acceleration of -200 gives a rising arc that slows over its
        // one-second life.
        m_vScreenOfs += m_vScreenVel * fUTime;
        m_vScreenVel += m_vScreenAcc * fUTime;

        vCanvasCoords.x += m_vScreenOfs.x;
        vCanvasCoords.y += m_vScreenOfs.y;

        transform.localPosition = vCanvasCoords;

        // Fade out

        m_fTimer -= fUTime;

        Color col = Label.color;
        // Alpha is four times the remaining time, so the label stays opaque until its last quarter
        // second and then fades out.
        col.a = Mathf.Clamp(m_fTimer * 4, 0, 1);
        Label.color = col;

        if (m_fCritBounce > 0)
        {
            m_fCritBounce = Mathf.Max(0, m_fCritBounce -= Time.deltaTime * 3);
            // m_fCritBounce runs from 1 to 0 in a third of a second of scaled time. The scale
            // peaks at 1.75 when it reaches 0.5.
            float fScale = 1 + Mathf.Sin(m_fCritBounce * 3.1415f) * 0.75f;
            transform.localScale = new Vector3(fScale, fScale, fScale);
        }

        // Return to pool once expired.

        if (m_fTimer < 0)
        {
            PTPoolManager.ReturnToPool(gameObject);
        }
    }

    public void Init(Vector3 vWorldPos, int damage, Style eStyle, bool bCrit)
    {
        m_HUD = Game.GetInstance().GetHUD();
        m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();

        // The total grows until OnReturnToPool clears it to 0.
        m_damage += (float)damage;
        Label.text = m_damage.ToString();

        m_vWorldPos = vWorldPos;
        m_vScreenOfs = Vector2.zero;

        if (eStyle == Style.Default)
        {
            m_fDuration = 1f;
            Label.fontSize = 50;

            m_vScreenAcc = new Vector2(0, -200);
            m_vScreenVel = new Vector2(0, 250);

            transform.SetAsFirstSibling();
        }
        else if (eStyle == Style.RapidFire)
        {
            m_fDuration = 0.5f;
            Label.fontSize = 38;

            m_vScreenAcc = new Vector2(0, -300);
            m_vScreenVel = new Vector2(Random.Range(-300f, 300f), Random.Range(150f, 320f));
        }
        else if (eStyle == Style.ContinuousStream)
        {
            // A stream keeps the velocity and acceleration it already had. On each call it grows
            // the font by 50 times the frame time, stopping once the size reaches 200, and it
            // refreshes the timer.
            m_fDuration = 0.5f;

            if (Label.fontSize < 200)
            {
                Label.fontSize += 50.0f * Time.deltaTime;
            }

            m_fTimer = m_fDuration;
        }
        else
        {
            m_fDuration = 1.5f;
            Label.fontSize = 100;

            m_vScreenAcc = new Vector2(0, -100);
            m_vScreenVel = new Vector2(0, 275);

            transform.SetAsFirstSibling();
        }

        if (bCrit)
        {
            Label.color = Color.yellow;

            if (eStyle != Style.ContinuousStream)
            {
                Label.fontSize *= 1.5f;
            }

            transform.SetAsFirstSibling();

            m_fDuration *= 1.5f;
            m_fCritBounce = 1;

        }
        else
        {
            m_fCritBounce = 0;
            Label.color = Color.white;
        }

        m_fTimer = m_fDuration;
        Update();
    }
}
