/*
 * Loops a melee prompt animation in unscaled time, so it keeps running while the game is paused.
 * The widget fades and scales in once over a quarter second. After that, every 1.5 seconds four
 * chevrons fade in, swing from a 60-degree spread to their rest angles, and give a scale pulse.
 * Start caches the CanvasGroup and primes the timers. Update drives everything from m_fTimer,
 * which counts down from 1 and restarts once it reaches -0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDAnimatedMeleeIndicator : MonoBehaviour
{
    [SerializeField] private Image m_Ring = null;
    [SerializeField] private GameObject m_IconParent = null;
    [SerializeField] private Image[] m_aChevrons = null;
    [SerializeField] private RectTransform[] m_aChevronRotations = null;

    private float m_fFade;
    /// <summary>
    /// Pulse phase stays at 1, which gives a chevron scale of 0.5, until m_fTimer reaches 0. It
    /// then runs down to 0 in a sixth of a second.
    /// </summary>
    private float m_fFirePulseTimer = 1;

    private float m_fTimer;

    private CanvasGroup m_CanvasGroup;

    private void Start()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
        RestartAnim();
    }
    
    private void Update()
    {
        float fUTimeStep = Time.unscaledDeltaTime;

        // Fade in/out

        m_fFade = Mathf.Clamp( m_fFade + fUTimeStep*4, 0, 1 );

        if(m_fTimer<=0)
        {
            // Fire Pulse

            m_fFirePulseTimer = Mathf.Max( 0, m_fFirePulseTimer-fUTimeStep*6 );
        }
        
        // Scale / colour

        float fCTime = Mathf.Clamp(m_fTimer, 0, 1);
        
        float fFinalHitScale = 1;
        float fBaseScale = fFinalHitScale;
        float fHitPulseScale = 1;
        
        float fScale = m_fFade * fBaseScale;
        m_Ring.rectTransform.localScale = new Vector3( fScale, fScale, 1 );
        m_IconParent.transform.localScale = new Vector3(fHitPulseScale, fHitPulseScale, 1);

        m_CanvasGroup.alpha = m_fFade;

        var col = m_Ring.color;
        col.a = 1;
        
        // The sine gives 0.5 at phase 1 and at phase 0, and peaks at 1 when the phase is 0.5.
        var fFirePulse = 0.5f + Mathf.Sin(m_fFirePulseTimer*Mathf.PI)*0.5f;
        
        // Chevron alpha is four times the elapsed part of the first second, capped at 1. For
        // example, m_fTimer 1 gives 0, 0.875 gives 0.5, and 0.75 or lower gives 1.
        col.a *= Mathf.Min(1, Mathf.Lerp(4,0, fCTime));
        
        for( int i=0; i<m_aChevrons.Length; ++i)
        {
            m_aChevrons[i].color = col;
            m_aChevrons[i].rectTransform.localScale = new Vector3(fFirePulse, fFirePulse, 1);
        }

        float fRotationMax = fCTime * 60;

        // Needs at least four rotation transforms. Pairs 0/1 and 2/3 close symmetrically from ±60
        // degrees to 180 and 0 as fCTime falls to 0.
        m_aChevronRotations[0].localRotation = Quaternion.Euler( 0, 0, 180 + fRotationMax );
        m_aChevronRotations[1].localRotation = Quaternion.Euler( 0, 0, 180 - fRotationMax );
        m_aChevronRotations[2].localRotation = Quaternion.Euler( 0, 0, 0   + fRotationMax );
        m_aChevronRotations[3].localRotation = Quaternion.Euler( 0, 0, 0   - fRotationMax );

        // Timing

        m_fTimer -= fUTimeStep;

        if(m_fTimer<=-0.5f)
        {
            RestartAnim();
        }
    }

    private void RestartAnim()
    {
        m_fTimer = 1.0f;
        m_fFirePulseTimer = 1.0f;
    }
}
