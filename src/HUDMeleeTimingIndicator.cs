/*
 * Draws a melee timing bar whose left and right chevrons slide from the bar edges toward its
 * centre as a normalized time falls from 1 to 0. When the enemy strikes first, it shows a text
 * panel naming the opponent instead of the bar. Init picks the mode and sizes the hit and crit
 * regions. SetState must be called every frame while the window is open, because LateUpdate clears
 * the active flag after each frame. Once the calls stop, LateUpdate holds the result for a timer
 * set by SetOutcome, plays a scale pop (plus a shake on failure), then fades the alpha out and
 * hides the root.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDMeleeTimingIndicator : MonoBehaviour 
{
	/// <summary>
	/// Seconds the outcome stays at full alpha before fading; the first 0.3 s of this hold also
	/// drive the pop animation.
	/// </summary>
	const float k_fHoldTimerDuration = 1.5f;

    enum EState
    {
        Active,
        Success,
        Failure,
    }

	public GameObject   m_IndicatorRoot = null;
	public GameObject	m_BarRoot = null;
	public GameObject	m_IconRoot = null;
	public CanvasGroup	m_CanvasGroup = null;
	public GameObject	m_LeftChevrons = null;
	public GameObject	m_RightChevrons = null;
	public GameObject	m_Banner = null;
	public TextMeshProUGUI	m_BannerText = null;
	public RectTransform m_HitRegion = null;
	public RectTransform m_CritRegion = null;
	public ParticleSystem[]	m_HitParticles = null;
	public ParticleSystem[]	m_CritParticles = null;
	public Image[]			m_AllChevrons = null;
	public Image[]			m_RecolourableBarImages = null;
	public GameObject		m_EnemyFirstStrike = null;
	public CanvasGroup		m_EnemyFirstStrikeGroup = null;
	public TextMeshProUGUI	m_EnemyFirstStrikeText = null;
	public Image			m_FailIcon = null;
	public Image			m_SuccessIcon = null;
	public Color			m_DefaultColor;
	public Color			m_CritColor;
	public Color			m_MissColor;

	/// <summary>
	/// Half the bar width, in the same units as the region sizeDelta and the chevron local x:
	/// window widths are scaled by twice this, chevron offsets by it once.
	/// </summary>
	public float		m_HalfWidth;

	/// <summary>
	/// Set by SetState and cleared at the end of every LateUpdate, so it is true only on frames
	/// where SetState was called.
	/// </summary>
	bool	m_bActive = false;
	bool	m_bCrit = false;
	/// <summary>
	/// Last value passed to SetState; 1 puts the chevrons at the bar edges, 0 at the centre.
	/// </summary>
	float	m_fNormalizedTime = 0.0f;
	float	m_fAlpha = 0.0f;
    EState  m_eState = EState.Active;
	float	m_fHoldTimer = 0.0f;

	bool	m_bEnemyFirstStrike = false;
    bool    m_detailedMeleeBarMissInfoEnabled = true;

	void Awake()
	{
		// Stays hidden until LateUpdate sees a positive alpha.
		m_IndicatorRoot.SetActive( false );
	}

	public void Init( bool enemyFirstStrike, float fNormalizedHitWindowSize, float fNormalizedCritWindowSize )
	{
		m_bEnemyFirstStrike = enemyFirstStrike;
		if ( m_bEnemyFirstStrike )
		{
			m_BarRoot.SetActive( false );
			m_EnemyFirstStrike.SetActive( true );
			
			string sOpponentName = string.Empty;
			AttackableObject meleeOpponent = Game.GetInstance().GetPlayer().GetMeleeOpponent();
			// A knight opponent's display name is used as it is, while any other opponent's
			// display name is looked up as a text ID.
			if ( meleeOpponent as NPCKnight != null )
			{
				sOpponentName = meleeOpponent.DisplayName;
			}
			else
			{
				sOpponentName = GameText.Get( meleeOpponent.DisplayName );
			}

			m_EnemyFirstStrikeText.text = string.Format( GameText.Get( "STR_MELEE_ENEMYFIRSTSTRIKE" ), sOpponentName );
		}
		else
		{
			m_BarRoot.SetActive( true );
			m_EnemyFirstStrike.SetActive( false );
			Vector2 vHitWindow = m_HitRegion.sizeDelta;
			// Window sizes are fractions of the full bar: a hit window of 0.2 with m_HalfWidth 200
			// gives 0.2 * 2 * 200 = 80 wide.
			vHitWindow.x = fNormalizedHitWindowSize * 2.0f * m_HalfWidth;
			m_HitRegion.sizeDelta = vHitWindow;

			Vector2 vCritWindow = m_CritRegion.sizeDelta;
			vCritWindow.x = fNormalizedCritWindowSize * 2.0f * m_HalfWidth;
			m_CritRegion.sizeDelta = vCritWindow;

			SetBarColour( m_DefaultColor );
			SetChevronColor( Color.white );
			m_Banner.SetActive( false );
			m_SuccessIcon.gameObject.SetActive( false );
			// Before an outcome the fail icon shows in white; SetOutcome swaps the icons and
			// colours.
			m_FailIcon.gameObject.SetActive( true );
			m_FailIcon.color = Color.white;
		}
	}

	void LateUpdate()
	{
		if ( m_bActive )
		{
			// Alpha ramps in over the first quarter of the window: t = 1 gives 0, t = 0.875 gives
			// 0.5, and any t at or below 0.75 gives 1.
			m_fAlpha = Mathf.Clamp( ( 1.0f - m_fNormalizedTime ) * 4.0f, 0.0f, 1.0f );
			// Resets the outcome animation's scale and shake so a new window starts from rest.
			m_IconRoot.transform.localScale = Vector3.one;
			m_BarRoot.transform.localPosition = Vector3.zero;
		}
		else
		{
			// After SetState stops, the hold timer counts down first, and alpha only begins fading
			// (0.5 s from full) once the timer reaches zero.
			m_fHoldTimer = Mathf.Max( 0.0f, m_fHoldTimer - Time.deltaTime * 1.0f );
			if ( m_fHoldTimer <= 0.0f )
			{
				m_fAlpha = Mathf.Max( 0.0f, m_fAlpha - Time.deltaTime * 2.0f ); 
			}

			// Outcome anim

			if ( !m_bEnemyFirstStrike )
			{
				float fScale = 1.0f;
				// The pop runs only during the first 0.3 s of the hold, while the timer is above
				// 1.2.
				if ( m_fHoldTimer > k_fHoldTimerDuration - 0.3f )
				{
					// With the timer at 1.35: (1.5 - 1.35) / 0.3 = 0.5, sin(0.5π) = 1, so the
					// scale peaks at 1.5; it is 1 at both ends of the pop.
					float fAnimTime = ( k_fHoldTimerDuration - m_fHoldTimer ) / 0.3f;	// Map back to 0 - 1.0f.
					float fSin = Mathf.Sin( fAnimTime * Mathf.PI );
					fScale = 1.0f + 0.5f * ( fSin );

					Vector3 vScale = new Vector3( fScale, fScale, fScale );
					m_IconRoot.transform.localScale = vScale;

					if ( m_eState == EState.Failure )
					{
						// Shake amplitude decays linearly to zero over the pop, and the
						// mixed-frequency sines and cosines keep the offset irregular.
						float fLinear = 1.0f - ( fAnimTime );

						Vector3 vOffset = Vector3.zero;
                        vOffset.x = 30.0f * ( Mathf.Sin( fAnimTime * 10.0f ) + Mathf.Cos( fAnimTime * 17.0f ) );
                        vOffset.y = 10.0f * ( Mathf.Sin( fAnimTime * 7.0f ) + Mathf.Cos( fAnimTime * 23.0f ) );

						m_BarRoot.transform.localPosition = vOffset * fLinear;
					}
				}
			}
		}

		if ( m_bEnemyFirstStrike )
		{
			m_EnemyFirstStrikeGroup.alpha = m_fAlpha;
		}
		else
		{
			Vector3 vLeftPosition = m_LeftChevrons.transform.localPosition;
			// The chevrons mirror each other: t = 0.5 with a half width of 200 puts them at -100
			// and 100.
			vLeftPosition.x = -m_fNormalizedTime * m_HalfWidth;
			m_LeftChevrons.transform.localPosition = vLeftPosition;

			Vector3 vRightPosition = m_RightChevrons.transform.localPosition;
			vRightPosition.x = m_fNormalizedTime * m_HalfWidth;
			m_RightChevrons.transform.localPosition = vRightPosition;

			bool bIndicatorActive = m_fAlpha > 0.0f;
			// The root is switched off once alpha reaches zero and back on as soon as it is
			// positive.
			m_IndicatorRoot.SetActive( bIndicatorActive );
			m_CanvasGroup.alpha = m_fAlpha;
		}

		// Must come last, so the next frame counts as inactive unless SetState runs again before
		// it.
		m_bActive = false;
	}

	public void	SetState( float fNormalisedTimeOffset )
	{
		// Each call also resets the outcome state to Active.
		m_eState = EState.Active;
		m_bActive = true;
		m_fNormalizedTime = fNormalisedTimeOffset;
	}


	public void	SetOutcome( EMeleeOutcomeType outcome )
	{
		if ( m_bEnemyFirstStrike )
		{
			// In first-strike mode only the hold timer and state change; the text panel simply
			// fades with m_fAlpha.
			m_fHoldTimer = k_fHoldTimerDuration;
			m_bCrit = outcome == EMeleeOutcomeType.Critical;
			
			m_eState = EState.Failure;
		}
		else
		{
			m_fHoldTimer = k_fHoldTimerDuration;
			m_bCrit = outcome == EMeleeOutcomeType.Critical;

			// Hit and Critical count as success; every other outcome is treated as a miss.
			if ( outcome == EMeleeOutcomeType.Hit || outcome == EMeleeOutcomeType.Critical )
			{
				m_SuccessIcon.gameObject.SetActive( true );
				m_FailIcon.gameObject.SetActive( false );
				m_eState = EState.Success;
				if ( outcome == EMeleeOutcomeType.Critical )
				{
					SetBarColour( m_CritColor );
					for ( int i = 0; i < m_CritParticles.Length; ++i )
					{
						m_CritParticles[ i ].Play();
					}
					m_BannerText.text = GameText.Get( "STR_MELEE_CRITICAL" );
				}
				else
				{
					for ( int i = 0; i < m_HitParticles.Length; ++i )
					{
						m_HitParticles[ i ].Play();
					}
					m_BannerText.text = GameText.Get( "STR_MELEE_HIT" );
				}
			}
			else
			{
				m_SuccessIcon.gameObject.SetActive( false );
				m_FailIcon.gameObject.SetActive( true );
				m_FailIcon.color = m_MissColor;

				// Detailed mode shows early or late text; outcomes not listed in the switch keep
				// the banner text already set. ExtremelyEarly forces full alpha so the result
				// shows even if the press came before the bar faded in.
				if (m_detailedMeleeBarMissInfoEnabled)
				{
					switch(outcome)
					{
					case EMeleeOutcomeType.ExtremelyEarly:
						m_BannerText.text = GameText.Get("STR_MELEE_MISS_EXTR_EARLY");
						m_fAlpha = 1.0f;
						break;
					case EMeleeOutcomeType.Early:
						m_BannerText.text = GameText.Get("STR_MELEE_MISS_EARLY");
						break;
					case EMeleeOutcomeType.SlightlyEarly:
						m_BannerText.text = GameText.Get("STR_MELEE_MISS_SLGHT_EARLY");
						break;
					case EMeleeOutcomeType.Late:
						m_BannerText.text = GameText.Get("STR_MELEE_MISS_LATE");
						break;
					default:
						break;
					}
				}
				else
				{
					m_BannerText.text = GameText.Get("STR_MELEE_MISS");
				}

				SetBarColour( m_MissColor );


				m_eState = EState.Failure;
			}

			m_Banner.SetActive( true );
		}
	}

	/// <summary>
	/// Tints every image in m_RecolourableBarImages; used for the default, crit and miss colours.
	/// </summary>
	void SetBarColour( Color col )
	{
		for ( int i = 0; i < m_RecolourableBarImages.Length; ++i )
		{
			m_RecolourableBarImages[ i ].color = col;
		}
	}

	void SetChevronColor( Color col )
	{
		for ( int i = 0; i < m_AllChevrons.Length; ++i )
		{
			m_AllChevrons[ i ].color = col;
		}
	}
    /// <summary>
    /// Chooses between the detailed early/late miss banners and the single generic miss text for
    /// later SetOutcome calls.
    /// </summary>
    public void SetDetailedMeleeDescriptionActive(bool enabled)
    {
        m_detailedMeleeBarMissInfoEnabled = enabled;
    }
}
