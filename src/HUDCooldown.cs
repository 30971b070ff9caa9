/*
 * Base cooldown widget driven by a per-frame Process call with the current PlayerCooldown. It
 * rebinds through Init when the cooldown object changes. It also decays a flash, which SetColor
 * turns into a white tint and a scale bounce, and it ends a timed highlight animation.
 */
using TMPro;
using UnityEngine;

public class HUDCooldown : MonoBehaviour
{
    protected PlayerCooldown m_playerCooldown		            = null;
	
	public UnityEngine.UI.Image[] m_RecolourableImages;
	public UnityEngine.UI.Image   m_BarFill;
	
	public float                  m_fillMin;
	public float				  m_fillMax = 1.0f;
	
	public GameObject 			  m_BounceRoot;
  
    public string                 m_WeaponSubType;

	public GameObject			  m_OutOfAmmoPanel;

	public UnityEngine.Animation  m_highlightAnim;

	public Color				  m_EmptyColor;
	public Color			      m_AvailableColor;
	
	protected bool                m_isInitialised               = false;
	protected float				  m_flash						= 0;
	protected float				  m_highlightDuration			= 0;
	private bool				  m_highlightingEnabled			= false;

	private const float			k_BarFillAlphaScale				= 0.65f;
	private const float			k_fBounceScale					= 0.2f;
	
	void Start () 
	{
		m_isInitialised = false;
	}
	
	protected virtual void Init(PlayerCooldown cd )
	{
		m_playerCooldown = cd;
		m_isInitialised	 = true;
        m_flash = 0;
	}
	
	public virtual void Process( PlayerCooldown cd )
	{		
		if( m_playerCooldown != cd )
		{
			Init( cd );
		}

		// TriggerFlash sets the flash to 1; at 2.5 per second it is gone after 0.4 s.
		m_flash = Mathf.Max(0, m_flash - Time.deltaTime * 2.5f);

		if(m_highlightingEnabled)
		{
			m_highlightDuration -= Time.deltaTime;

			if(m_highlightDuration <= 0.0f)
			{
				m_highlightingEnabled = false;
				m_highlightAnim.Stop();
				m_highlightAnim.gameObject.SetActive(false);
			}
		}

		if( m_playerCooldown == null )
		{
			return;
		}
	}
	
	public void SetBarFill( float percent )
	{
		// Maps percent into the fill range. For example, with m_fillMin 0.1 and m_fillMax 1, a
		// percent of 0.5 gives 0.55.
		m_BarFill.fillAmount = Mathf.Lerp( m_fillMin, m_fillMax, percent );
	}
	
	public void SetColor( bool empty )
	{
		
		for( int i=0; i<m_RecolourableImages.Length; ++i )
		{
			Color targetCol = empty ? m_EmptyColor : m_AvailableColor;

			if (m_flash > 0)
			{
				targetCol = Color.Lerp(targetCol, Color.white, m_flash);
			}

			if (m_RecolourableImages[i] == m_BarFill)
			{
				// The bar fill image keeps 65% of the target alpha, so it reads lighter than the
				// other recoloured images.
				targetCol.a *= k_BarFillAlphaScale;
			}

			m_RecolourableImages[i].color = targetCol;
		}

		float fScale = 1;

		if (m_flash > 0)
		{
			// Sine bounce: the scale is 1 at flash 1 and flash 0, rising to 1.2 at flash 0.5.
			fScale = 1 + Mathf.Sin(m_flash * 3.1415f) * k_fBounceScale;
		}

		m_BounceRoot.transform.localScale = Vector3.one * fScale;
	}

	protected void TriggerFlash()
	{
		m_flash = 1;
	}

	public void ToggleOutOfAmmoPanel(bool enabled)
	{
		m_OutOfAmmoPanel.SetActive(enabled);
	}

	public void TriggerHighlight(float fDuration)
	{
		   
		m_highlightingEnabled = true;
		// Process counts this down with scaled frame time, then stops and hides the animation once
		// it reaches 0.
		m_highlightDuration = fDuration;
		
		m_highlightAnim.gameObject.SetActive(true);
		m_highlightAnim.Play();
	}
}
