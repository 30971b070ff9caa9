/*
 * Drives the on-screen health bar each frame from the player's health value. Process eases the bar
 * fill toward a target, places a health-loss particle emitter on the fill edge, and picks bar and
 * edge-vignette colours from the low and critical thresholds, with pulsing and warning audio. It
 * also shakes the bar. TriggerHitFlash and TriggerWarningFlash only set intensities and timers,
 * which Process then decays, so they show only while Process keeps being called. Reset puts the
 * shared state back to its starting values and returns the bar to the rest position captured in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDHealthBar : MonoBehaviour
{
	public RectTransform	m_healthBarShakeRoot;
	public Image[]			m_colourableImages;
	public Image			m_barFill;
	public RawImage[]		m_edgeVignetteImages;
	public Color			m_barColorNormal;
	public Color			m_barColorLowHealth;
	public Color			m_vignetteColorNormal;
	public Color			m_vignetteColorHitFlash;
	public Color			m_vignetteColorLowHealth;
	public float			m_fillValueMin;
	public float			m_fillValueMax;

	public ParticleSystem	m_healthLossParticles;
	public AnimationCurve	m_healthLossParticlesWidth;
	public AnimationCurve	m_healthLossParticlesXOfs;
	public float			m_lowHealthThreshold = 0.4f;
	public float			m_criticalHealthThreshold = 0.2f;
	public float			m_lowHealthPulseRate = 6.0f;
	public float			m_criticalHealthPulseRate = 10.0f;
	public Color			m_particleStartColorRed;
	public Color			m_particleStartColorGreen;

	/// <summary>
	/// Vignette hit-flash strength from 0 to 1: set to 1 by a hit and decayed in Process at 3 per
	/// second, so a full flash fades in about a third of a second.
	/// </summary>
	private float			m_fHitFlash;
	private float			m_fHitFlashSmall;
	/// <summary>
	/// A negative value means no fill has been shown yet, so the next Process snaps to the target
	/// instead of easing; Reset restores this.
	/// </summary>
	private float			m_currentFill = -1.0f;
	/// <summary>
	/// Seconds left during which health-loss particles keep emitting; hits extend it with Mathf.Max
	/// rather than adding.
	/// </summary>
	private float			m_particleTimer;
	private float			m_lowHealthPulseTimer;
	/// <summary>
	/// Sound replayed once per full low-health pulse cycle; set when the low or critical threshold
	/// is first crossed.
	/// </summary>
	private string			m_strAudioID;
	private bool			m_lowHealthReached;
	private bool			m_criticalHealthReached;
	/// <summary>
	/// Remaining shake time in seconds, which also scales the shake amplitude.
	/// </summary>
	private float			m_healthBarShakeTime;
	private float			m_shakeTimer;
	private Vector3			m_healthBarAnchoredPos;

	private const float		m_structuralIntegrityWarningTime = 3.0f;
	/// <summary>
	/// Counts down from the 3-second warning time set by TriggerWarningFlash; the warning colour
	/// pulses while it is positive.
	/// </summary>
	private float m_structuralIntegrityWarningPulseTimer;
	[SerializeField]
	private Color m_structuralIntegrityWarningDarkColor = Color.black;
	[SerializeField]
	private Color m_structuralIntegrityWarningLightColor = Color.red;
	[SerializeField]
	private float m_IntegrityWarningPulseRate = 15.0f;

	protected AudioSource	m_audioSrc;

	private void Awake()
	{
		// The shake adds its offset to this rest position, and Reset moves the bar back to it.
		m_healthBarAnchoredPos = m_healthBarShakeRoot.anchoredPosition;
	}

	public void Process( Player player )
	{
		m_fHitFlash = Mathf.Max( 0f, m_fHitFlash - ( Time.deltaTime * 3f ) );
		m_fHitFlashSmall = Mathf.Max( 0f, m_fHitFlashSmall - ( Time.deltaTime * 3f ) );

	//	Set the fill amount and the particles
		float fHealth = player.GetHealthBarFillValue();
		// Maps normalised health into the bar's usable fill range, e.g. with min 0.1, max 0.7 and
		// health 0.5 the fill is 0.4.
		float fillValue = Mathf.Lerp( m_fillValueMin, m_fillValueMax, fHealth );
		// The 0.005 dead-band stops the fill and particle placement being touched once the bar has
		// settled.
		if( Mathf.Abs( m_currentFill - fillValue ) > 0.005f )
		{
			if( m_currentFill < 0f )
				m_currentFill = fillValue;
			else
				m_currentFill = Mathf.Lerp( m_currentFill, fillValue, Time.deltaTime * 2f );

			m_barFill.fillAmount = m_currentFill;

			float sizeY = m_barFill.rectTransform.sizeDelta.y;
			float parWidth = m_healthLossParticlesWidth.Evaluate( m_currentFill );
			float parXOfs = m_healthLossParticlesXOfs.Evaluate( m_currentFill );
			Vector3 pos = m_healthLossParticles.transform.localPosition;
			Vector3 scale = m_healthLossParticles.transform.localScale;
			// Puts the emitter at the fill's top edge, e.g. fill 0.4 on a bar 200 tall gives y 80;
			// x is offset by half the curve width so the emitter starts at the curve's x offset.
			pos.y = m_currentFill * sizeY;
			pos.x = parXOfs + ( parWidth * 0.5f );
			scale.x = parWidth;
			m_healthLossParticles.transform.localPosition = pos;
			m_healthLossParticles.transform.localScale = scale;

			// Particles stay green until low health is first reached; crossing critical turns them
			// red.
			if( !m_lowHealthReached )
			{
				ParticleSystem.MainModule main = m_healthLossParticles.main;
				main.startColor = m_particleStartColorGreen;
			}
		}

		m_particleTimer = Mathf.Max( 0f, m_particleTimer - Time.deltaTime );
		ParticleSystem.EmissionModule emission = m_healthLossParticles.emission;
		emission.enabled = m_particleTimer > 0f;

	//	Fetch the default colors
		Color vignetteColor = m_vignetteColorNormal;
		Color barColor = m_barColorNormal;

	//	Work out the low health state
		if( fHealth < m_lowHealthThreshold )
		{
		//	Play the low / critical health sounds
			if( !m_lowHealthReached )
			{
				m_strAudioID = "HUD_Health_Low";
				m_lowHealthReached = true;
			}
			if( fHealth < m_criticalHealthThreshold )
			{
				if( !m_criticalHealthReached )
				{
					m_strAudioID = "HUD_Health_Critical";
					m_criticalHealthReached = true;
					ParticleSystem.MainModule main = m_healthLossParticles.main;
					main.startColor = m_particleStartColorRed;
				}
				// The pulse timer is a phase in radians, so the rate sets how fast the vignette
				// pulses and how often the sound repeats.
				m_lowHealthPulseTimer += ( Time.deltaTime * m_criticalHealthPulseRate );
				barColor = m_barColorLowHealth;
			}
			else
				m_lowHealthPulseTimer += ( Time.deltaTime * m_lowHealthPulseRate );

			float pulse = ( Mathf.Sin( m_lowHealthPulseTimer ) * 0.5f ) + 0.5f;

			// One full cycle of 2π plays the sound and restarts the phase: about every 1.05 s at
			// the low rate of 6, and every 0.63 s at the critical rate of 10.
			if( m_lowHealthPulseTimer > ( 2.0f * Mathf.PI ) && m_strAudioID != null )
			{
				PTAudio.GetInstance().Play2D( m_strAudioID );
				m_lowHealthPulseTimer = 0f;
			}

			vignetteColor = Color.Lerp( vignetteColor, m_vignetteColorLowHealth, pulse );
		}
		else
			m_lowHealthPulseTimer = 0f;

		if (m_structuralIntegrityWarningPulseTimer > 0.0f)
		{
			// The sine runs from -1 to 1, and Color.Lerp clamps t, so the negative half of each
			// cycle holds the dark colour.
			float pulse = Mathf.Sin(m_structuralIntegrityWarningPulseTimer * m_IntegrityWarningPulseRate);
			barColor = Color.Lerp(m_structuralIntegrityWarningDarkColor, m_structuralIntegrityWarningLightColor, pulse);
			ParticleSystem.MainModule main = m_healthLossParticles.main;
			// The particle start colour follows the warning colour too, overriding the green or
			// red choice while the warning runs.
			main.startColor = barColor;
			m_structuralIntegrityWarningPulseTimer -= Time.deltaTime;
		}

		// The hit flash is blended last, so it overrides the low-health pulse.
		Color finalVignetteColor = Color.Lerp( vignetteColor, m_vignetteColorHitFlash, m_fHitFlash );

		for( int i = 0; i < m_colourableImages.Length; i++ )
			m_colourableImages[i].color = barColor;
		for( int i = 0; i < m_edgeVignetteImages.Length; i++ )
			m_edgeVignetteImages[i].color = finalVignetteColor;

	//	Shake the health bar
		if( m_healthBarShakeTime > 0f && Time.timeScale > 0f )
		{
			m_shakeTimer += RealTime.deltaTime;
			float shakePower = 5f * m_healthBarShakeTime;
			m_healthBarShakeTime = Mathf.Max( 0f, m_healthBarShakeTime - RealTime.deltaTime );

			Vector3 shakeOfs;
			shakeOfs.x = ( Mathf.Sin( m_shakeTimer * 45.0f ) + Mathf.Cos( m_shakeTimer * 69.0f ) ) * shakePower;
			shakeOfs.y = ( Mathf.Sin( m_shakeTimer * 23.0f ) + Mathf.Cos( m_shakeTimer * 73.0f ) ) * shakePower;
			shakeOfs.z = 0.0f;

			m_healthBarShakeRoot.anchoredPosition = m_healthBarAnchoredPos + shakeOfs;
		}
	}

	public void Reset()
	{
		m_fHitFlash = 0.0f;
		m_fHitFlashSmall = 0.0f;
		m_currentFill = -1.0f;
		m_lowHealthPulseTimer = 0.0f;
		m_lowHealthReached = false;
		m_criticalHealthReached = false;
		m_healthBarShakeTime = 0.0f;
		m_particleTimer = 0.0f;

		// Stops emission and removes particles already alive so none linger after a reset.
		ParticleSystem.EmissionModule emission = m_healthLossParticles.emission;
		emission.enabled = false;
		m_healthLossParticles.Clear();

		if( m_audioSrc != null )
			PTAudio.GetInstance().StopLoopingSound( m_audioSrc );

		m_healthBarShakeRoot.anchoredPosition = m_healthBarAnchoredPos;
	}

	public void TriggerHitFlash( AttackInfo atk )
	{
		// A missing attack is treated like an unblocked standard hit, but without the small flash
		// or the bar shake.
		if( atk == null )
		{
			Game.GetInstance().GetCameraManager().TriggerSmallShake();
			m_fHitFlash = 1f;
			m_particleTimer = Mathf.Max( m_particleTimer, 0.7f );
			return;
		}

		if( atk.HitFlash == AttackHitFlash.Standard )
		{
			// Blocked standard hits skip the camera shake, vignette flash and particles, but the
			// bar still shakes for a second.
			if( !atk.Blocked )
			{
				Game.GetInstance().GetCameraManager().TriggerSmallShake();
				m_fHitFlash = 1f;
				m_particleTimer = Mathf.Max( m_particleTimer, 0.7f );
			}
			m_fHitFlashSmall = 1f;
			m_healthBarShakeTime = 1.0f;
		}
		if( atk.HitFlash == AttackHitFlash.Small )
		{
			m_fHitFlashSmall = 0.5f;
			m_healthBarShakeTime = 0.5f;
			m_particleTimer = Mathf.Max( m_particleTimer, 0.125f );
		}
	}

	public void TriggerWarningFlash()
	{
		m_structuralIntegrityWarningPulseTimer = m_structuralIntegrityWarningTime;
	}
}
