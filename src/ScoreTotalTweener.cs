/*
 * Animates a results total. The label counts up from 0 to the Init value over the first three
 * quarters of the tween while a looping tick sound rises in pitch; it then pops in size, stops the
 * loop and plays an end sound once. When m_currencySpew is set, soft-currency icons are spewed
 * from the label on the update where the tween reaches its end. Play starts the loop and the
 * active booster tweeners, Skip and Reset stop the loop, and Reset also resets the boosters. Init
 * should be called before each play to set the target and re-arm the end sound.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The total score tweening animation
/// </summary>
public class ScoreTotalTweener : PTTweener 
{
	public DrateLinMeshPro 	m_ScoreValue;
	public EScoreFormat		m_ScoreFormat;
	public string			m_audioID;
	public bool				m_currencySpew;
	public PTTweener[]		m_boosterTweeners;

	// Internal use
	private bool			m_bInitialized = false;
	private RectTransform	m_rectTransform;
	private int				m_destValue;

	// Constants
	private const float		k_halfCurrencyIconW = 20f;
	
	// Total spew loop audio
	private string			m_loopingTotalSound = "InGameUI_Popup_Total_Loop";
	private AudioSource		m_audioSrcLoop;
	/// <summary>
	/// This is set once the end sound has fired, so it fires at most once until Init clears it.
	/// </summary>
	private bool			m_audioDone = false;
	private const float 	k_startPitch = 0.6f;
	private const float 	k_endPitch = 1.4f;

	private Vector3 m_vOriginalScoreValuePos 	= Vector3.zero;
	private Vector3 m_vOriginalScoreValueScale 	= Vector3.one;
	private Vector3 m_vOriginalScoreStatPos 	= Vector3.zero;
	private Vector3 m_vOriginalScoreStatScale 	= Vector3.one;
	
	// ---------------------------------------------------------------------------------------------

	public void Init( int value )
	{
		m_destValue = value;
		m_ScoreValue.text = string.Empty;
		m_audioDone = false;
	}

	protected override void InternalUpdate( float fTimeStep )
	{
		if ( !m_bInitialized )
		{
			if ( m_ScoreValue != null )
			{
				m_rectTransform = m_ScoreValue.GetComponent<RectTransform>();
				m_vOriginalScoreValuePos = m_rectTransform.anchoredPosition;
				m_vOriginalScoreValueScale = transform.localScale;
			}

			m_bInitialized = true;
		}

		// The value is saved before stepping so the spew fires only on the update that crosses 1,
		// not on every update after it.
		float fPrevValue = m_fValue;
		base.InternalUpdate( fTimeStep );

		// Now spits out the Soft Currency icons when the number stops increasing
		if( m_currencySpew && m_fValue >= 1.0f && fPrevValue < 1.0f )
		{
			Vector3 offset = Vector3.zero;
			// The origin moves left by the label's full width (twice its extent), then right by
			// half an icon; for example, a label 100 wide gives x = -80.
			offset.x = -( m_ScoreValue.bounds.extents.x * 2f ) + k_halfCurrencyIconW;
			UICurrencySpew.GetInstance().Spew( ECurrencyType.Soft, m_ScoreValue.transform, offset );
		}
	}

	public override void Play( bool bForward )
	{
		m_audioSrcLoop = PTAudio.GetInstance().Play( m_loopingTotalSound, Vector3.zero, 1f, true, transform, false );
		// Each play restarts the loop at the low pitch, and ApplyValue raises it as the count
		// climbs.
		m_audioSrcLoop.pitch = k_startPitch;

		foreach ( PTTweener booster in m_boosterTweeners )
		{
			if( booster.gameObject.activeSelf )
			{
				booster.Play( true );
			}
		}

		base.Play( bForward );
	}

	public override void Skip()
	{
		if ( m_audioSrcLoop != null )
		{
			PTAudio.GetInstance().StopLoopingSound( m_audioSrcLoop );
		}
		
		base.Skip();
	}

	public override void Reset()
	{
		foreach ( PTTweener booster in m_boosterTweeners )
		{
			booster.Reset();
		}

		base.Reset();
		
		// Stop the looping total count down
		if ( m_audioSrcLoop != null )
		{
			PTAudio.GetInstance().StopLoopingSound( m_audioSrcLoop );
		}
	}

	public override void ApplyValue()
	{
		// value
		if ( m_ScoreValue != null )
		{
			float colAlpha = Mathf.Clamp01(5f*m_fValue);
			Color col = m_ScoreValue.color;
			col.a = colAlpha;
			
			// Counting finishes at m_fValue 0.75; for example, with a target of 1000, m_fValue
			// 0.375 shows 500 with the loop pitch at 1.0.
			float fTimeFraction = Mathf.Clamp01( m_fValue/0.75f );
			int displayValue = Mathf.RoundToInt( Mathf.Lerp( 0, m_destValue, fTimeFraction ));

			// Ticking audio.  based on increasing the pitch as the number increases
			if( m_audioSrcLoop != null ) m_audioSrcLoop.pitch = Mathf.Lerp(k_startPitch, k_endPitch, fTimeFraction);

			// colFade runs from 0 to 1 over the last quarter, so the scale rises to 1.65 at
			// m_fValue 0.875 and returns to 1 at m_fValue 1.
			float colFade = Mathf.Clamp01( (m_fValue-0.75f)*4f );
			float scale = 1.0f+0.65f*Mathf.Sin(Mathf.PI*colFade);
			m_ScoreValue.color = col;
			
			float oldScale = m_ScoreValue.transform.localScale.magnitude;
			
			m_ScoreValue.transform.localScale = m_vOriginalScoreValueScale * scale;

			// Once the scale starts to shrink past the peak of the pop, the loop stops and the
			// end sound, if there is one, plays once.
			if(oldScale > m_ScoreValue.transform.localScale.magnitude && !m_audioDone)
			{
				if( m_audioSrcLoop != null )
				{
					PTAudio.GetInstance().StopLoopingSound( m_audioSrcLoop );
				}
				
				if(m_audioID != string.Empty)
				{
					PTAudio.GetInstance().Play2D(m_audioID, 1f);
				}
				m_audioDone = true;
			}

			// Any format other than XP, soft currency or valour medals shows the bare number with
			// group separators.
			if( m_ScoreFormat == EScoreFormat.XP )
			{
				m_ScoreValue.text = string.Format( GameText.Get("STR_XPVALUE"), displayValue );
			}
			else if( m_ScoreFormat == EScoreFormat.SoftCurr )
			{
				m_ScoreValue.text = GameText.GetCurrencyString(ECurrencyType.Soft, displayValue);
			}
			else if( m_ScoreFormat == EScoreFormat.ValourMedal )
			{
				m_ScoreValue.text = GameText.GetCurrencyString(ECurrencyType.ValourMedal, displayValue);
			}
			else
			{
				m_ScoreValue.text = string.Format("{0:n0}", displayValue);
			}
		}
	}
}
