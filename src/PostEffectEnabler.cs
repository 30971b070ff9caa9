/*
 * Each frame, matches the post effects on the same object to the performance settings. Bloom
 * follows the bloom setting. ChromaticaStudio runs only when color grading is on and the player is
 * in melee mode. The PTMultiPostFX permits for bloom, masked blur and LUT follow bloom, zoom
 * availability and color grading.
 */
using UnityEngine;

public class PostEffectEnabler : MonoBehaviour
{	
	private ChromaticaStudio m_chromatica;
	private Bloom m_bloom;
    private PTMultiPostFX m_multifx;


 	void Awake ()
	{	
		// Components missing at Awake stay null, and their sections in Update are skipped.
		m_chromatica = GetComponent<ChromaticaStudio>();
		m_bloom = GetComponent<Bloom>();
        m_multifx = GetComponent<PTMultiPostFX>();
    }
	
	void Update ()
    {	
		bool bMenu = !Global.IsInGame();
        if(m_bloom != null)
        {
            bool enable = PerformanceManager.BloomEnabled(false);
            // Components are written only when their state actually changes.
            if (enable != m_bloom.enabled)
            {
                m_bloom.enabled = enable;
            }
        }
        if (m_chromatica != null)
        {
            bool enable = PerformanceManager.ColorGradingEnabled(false);
            // With no game or no player, the color grading component stays off.
            if (Game.GetInstance() != null && Game.GetInstance().GetPlayer() != null)
            {
                enable &= Game.GetInstance().GetPlayer().IsInMeleeMode();
            }
            else
            {
                enable = false;
            }

            if (enable != m_chromatica.enabled)
            {
                m_chromatica.enabled = enable;
            }
        }

        if (m_multifx != null)
        {
            // Keep in sync... 
            if (m_multifx.IsPermitted(PTPostFX.Bloom) != PerformanceManager.BloomEnabled(bMenu))
            {
                m_multifx.PermitEffect(PTPostFX.Bloom, PerformanceManager.BloomEnabled(false));
            }
            // Masked blur is permitted exactly when zoom is available.
            if (m_multifx.IsPermitted(PTPostFX.MaskedBlur) != PT.ControlsManager.State.ZoomIsAvailable())
            {
                m_multifx.PermitEffect(PTPostFX.MaskedBlur, PT.ControlsManager.State.ZoomIsAvailable());
            }
            if (m_multifx.IsPermitted(PTPostFX.LUT) != PerformanceManager.ColorGradingEnabled(bMenu))
            {
                m_multifx.PermitEffect(PTPostFX.LUT, PerformanceManager.ColorGradingEnabled(false));
            }
        }
	}
}
