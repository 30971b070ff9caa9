/*
 * Pooled health bar that hovers over one attackable in screen space. It removes itself through its
 * parent list when the target becomes invalid, its life runs out, or melee mode starts. It fades
 * over its last half second of life.
 */
using UnityEngine;
using TMPro;

public class HUDFloatingHealthBar : PTPoolable
{
    public UnityEngine.UI.Image m_barFill;
    public CanvasGroup m_canvasGroup;

    private AttackableObjectReference m_attackableRef;

    private HUDFloatingHealthBars m_parent;

    private float m_lifeTime;

    private HUD m_HUD;
    private Camera m_Cam;

    private const float k_fMinFill = 0.05f;
    private const float k_fMaxFill = 0.95f;

    public void ResetTimer()
    {
        // Life drains at double speed, so 3 units last 1.5 s. ActivateBar calls this to keep a bar
        // alive while hits keep refreshing it.
        m_lifeTime = 3;
    }

    public void Init(HUDFloatingHealthBars parent, AttackableObjectReference atkRef)
    {
        m_parent = parent;
        m_attackableRef = atkRef;
        ResetTimer();

        // Positions the bar straight away. This relies on m_HUD and m_Cam, which are set in
        // OnAllocFromPool.
        Update();
    }

    public override void OnAllocFromPool()
    {
        m_HUD = Game.GetInstance().GetHUD();
        m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();
    }

    public AttackableObjectReference GetAttackableRef()
    {
        return m_attackableRef;
    }

    private void Update()
    {
        if (!m_attackableRef.IsValid())
        {
            // Each removal returns the bar to the pool and exits at once, so no code below touches
            // a pooled bar.
            m_parent.RemoveBar(this);
            return;
        }

        m_lifeTime -= Time.deltaTime * 2;
        if (m_lifeTime < 0)
        {
            m_parent.RemoveBar(this);
            return;
        }

        if( Game.GetInstance().IsInMeleeMode() )
        {
            m_parent.RemoveBar(this);
            return;
        }

        Vector3 vWorldPos = m_attackableRef.Attackable.GetWorldHealthBarPos();

        Vector3 vScreenCoords = m_Cam.WorldToScreenPoint( vWorldPos );
        Vector2 vCanvasCoords = m_HUD.ScreenCoordsToCanvasCoords( new Vector2( vScreenCoords.x, vScreenCoords.y ) );

        // Don't show for enemies behind the camera.

        if (vScreenCoords.z < 0)
        {
            // A negative z means the point is behind the camera, and a y of 5000 pushes the bar
            // far off the canvas.
            vCanvasCoords.y = 5000;
        }

        transform.localPosition = vCanvasCoords;

        // Scale bar fill

        float fHP = m_attackableRef.Attackable.GetHP();
        float fMaxHP = m_attackableRef.Attackable.GetInitialHP();

        float fRatio = fHP / fMaxHP;
        // For example, half HP gives 0.05 + 0.5 × 0.9 = 0.5; Mathf.Lerp clamps the ratio to the
        // range 0 to 1.
        m_barFill.fillAmount = Mathf.Lerp( k_fMinFill, k_fMaxFill, fRatio );

        // Always fade out once the enemy dies.

        if (m_attackableRef.Attackable.IsDead() && m_lifeTime > 1.0f)
        {
            // Capping life at 1 on death starts the fade at once. Alpha equals the remaining life,
            // so the bar fades over 0.5 s.
            m_lifeTime = 1.0f;
        }

        if (m_lifeTime < 1)
        {
            m_canvasGroup.alpha = m_lifeTime;
        }
        else
        {
            m_canvasGroup.alpha = 1;
        }
    }
}
