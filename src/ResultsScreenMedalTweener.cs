using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Details of the major/minor medal awarding animation
/// </summary>
public class ResultsScreenMedalTweener : PTTweener 
{
	public ResultsScreenMedal[] m_medals;

	private float m_targetMedals;

	// ---------------------------------------------------------------------------------------------

	public void Init( float medalsAwardedWithFraction )
	{
		m_targetMedals = medalsAwardedWithFraction;

		// Initialise
		for ( int i = 0; i < m_medals.Length; ++i )
		{
			m_medals[ i ].SetFillState( 0f, true );
		}
	}

	public override void Play( bool bForward )
	{
		base.Play( bForward );
	}

	public override void Skip()
	{
		m_fValue = 1f;
		m_fRate = 0.0f;

		for ( int i = 0; i < m_medals.Length; ++i )
		{
			// Medal i gets the part of the target above i, clamped to 0..1. For a target of 2.4,
			// the fills are 1, 1, 0.4, 0.
			float medalFill = Mathf.Clamp01( m_targetMedals - i );

			m_medals[ i ].SetFillState( medalFill, true );
		}

		// Play the sound of the last fully awarded medal
		int lastMedal = Mathf.Max( 0, Mathf.FloorToInt( m_targetMedals ) - 1 );
		if ( lastMedal < m_medals.Length )
		{
			PTAudio.GetInstance().Play2D( m_medals[ lastMedal ].m_audioID );
		}
	}

	public override void ApplyValue()
	{
		// SmoothStep eases the total from 0 to the target over the tween's value from 0 to 1.
		float tweenMedalFill = Mathf.SmoothStep( 0.0f, m_targetMedals, m_fValue );

		for ( int i = 0; i < m_medals.Length; ++i )
		{
			float medalFill = Mathf.Clamp01( m_targetMedals - i );

			// Adjust the ring-in to the end state to have an additional 'ball out' timing
			float medalDestFill = 1.0f;
			// A medal ending just short of full, such as 0.95, has its tweened fill scaled by 0.9,
			// so it reaches 0.855.
			if ( medalFill > 0.9f && medalFill < 1.0f )
			{
				medalDestFill = 0.9f; // Maps the 0.9 to 1.0 of meda 'ring-in' timing to be from 0.81 (0.9 * 0.9) to 1.0			
			}

			float tweenedMedalFill = Mathf.Clamp01( tweenMedalFill - i );
			m_medals[ i ].SetFillState( tweenedMedalFill * medalDestFill );
		}
	}
}
