/*
 * Animates one score line: the value label fades in quickly and pulses in size, and the stat label
 * fades in linearly, both driven by the base tweener's m_fValue. Play fires the line's sound and
 * starts active booster tweeners before the base play, and Reset also resets the boosters. Init
 * only sets the two texts, while original positions and scales are captured lazily on the first
 * update.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The detailed score tweening animation
/// </summary>
public class ScoreLineTweener : PTTweener 
{
	public DrateLinMeshPro 	m_ScoreValue;
	public DrateLinMeshPro 	m_ScoreStat;
	public string			m_audioID;
	public PTTweener[]		m_boosterTweeners;

	private bool			m_bInitialized = false;
	private RectTransform	m_rectTransform;
	private Vector3			m_vOriginalScoreValuePos 	= Vector3.zero;
	private Vector3			m_vOriginalScoreValueScale 	= Vector3.one;
	private Vector3			m_vOriginalScoreStatPos 	= Vector3.zero;
	private Vector3			m_vOriginalScoreStatScale 	= Vector3.one;

	// ---------------------------------------------------------------------------------------------

	public void Init( string scoreValue, string scoreStat )
	{
		if ( m_ScoreValue != null )
		{
			m_ScoreValue.text = scoreValue;
		}

		if ( m_ScoreStat != null )
		{
			m_ScoreStat.text = scoreStat;
		}
	}

	protected override void InternalUpdate( float fTimeStep )
	{
		// These values are captured once, on the first update rather than in Init; the stored
		// scale is this tweener object's own localScale, which ApplyValue multiplies by the pulse.
		if ( !m_bInitialized )
		{
			if ( m_ScoreValue != null )
			{
				m_rectTransform = m_ScoreValue.GetComponent<RectTransform>();
				m_vOriginalScoreValuePos = m_rectTransform.anchoredPosition;
				m_vOriginalScoreValueScale = transform.localScale;
			}

			if ( m_ScoreStat != null )
			{
				m_rectTransform = m_ScoreStat.GetComponent<RectTransform>();
				m_vOriginalScoreStatPos = m_rectTransform.anchoredPosition;
				m_vOriginalScoreStatScale = transform.localScale;
			}
			m_bInitialized = true;
		}

		base.InternalUpdate( fTimeStep );
	}

	public override void Play( bool bForward )
	{
		if( m_audioID != string.Empty )
		{
			PTAudio.GetInstance().Play2D( m_audioID );
		}

		foreach ( PTTweener booster in m_boosterTweeners )
		{
			// Only boosters whose GameObject is active are played, so inactive ones stay at rest.
			if( booster.gameObject.activeSelf )
			{
				booster.Play( true );
			}
		}

		base.Play( bForward );
	}

	public override void Reset()
	{
		foreach ( PTTweener booster in m_boosterTweeners )
		{
			booster.Reset();
		}

		base.Reset();
	}

	public override void ApplyValue()
	{
		// value
		if ( m_ScoreValue != null )
		{
			// Alpha reaches 1 at m_fValue 0.4 (2.5 × 0.4). Scale peaks at 1.5 at m_fValue 0.5 and
			// is back to 1 at both 0 and 1.
			float colAlpha = Mathf.Clamp01(2.5f*m_fValue);
			Color col = m_ScoreValue.color;
			col.a = colAlpha;
			float scale = 1.0f+0.5f*Mathf.Sin(Mathf.PI*m_fValue);
			
			m_ScoreValue.color = col;
			m_ScoreValue.transform.localScale = m_vOriginalScoreValueScale * scale;
		}

		// stat name
		if ( m_ScoreStat != null )
		{
			float colAlpha = m_fValue;
			Color col = m_ScoreStat.color;
			col.a = colAlpha;
			m_ScoreStat.color = col;
		}
	}
}
