/*
 * Plays the patrol rank award. Play picks a medal sound by rank and starts the particles.
 * ApplyValue fades the image in and pulses its scale up to 1.3 at m_fValue 0.5. It also swaps the
 * label from the before text to the after text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The patrol medal awarding animation
/// </summary>
public class ResultsScreenPatrolMedalTweener : PTTweener 
{
	public UnityEngine.UI.Image	m_image;
	public DrateLinMeshPro 	m_text;
	public PTPauseFriendlyParticleSystem[] m_particles;

	private string m_audioID;
	private string m_textAfter;
	private string m_textBefore;
	private PatrolRank m_patrolRank;

	public void Init( string textBefore, string textAfter, PatrolRank patrolRank )
	{
		m_textBefore = textBefore;
		m_textAfter = textAfter;
		m_text.text = m_textBefore;
		m_patrolRank = patrolRank;
	}

	public override void Play( bool bForward )
	{
		base.Play( bForward );

		switch( m_patrolRank )
		{
			// Rank3 and Rank4 share the second sound and Rank5 gets the third, while every other
			// rank uses the first.
			default:					m_audioID = "InGameUI_Medal_1"; break;
			case PatrolRank.Rank3:
			case PatrolRank.Rank4:		m_audioID = "InGameUI_Medal_2"; break;
			case PatrolRank.Rank5:		m_audioID = "InGameUI_Medal_3"; break;
		}
		
		if( m_audioID != string.Empty )
		{
			PTAudio.GetInstance().Play2D( m_audioID );
		}
		
		foreach( PTPauseFriendlyParticleSystem particle in m_particles )
		{
			particle.Play();
		}
	}

	public override void ApplyValue()
	{
		// Alpha
		Color col = m_image.color;
		col.a = PTMath.EaseIn(m_fValue);
		m_image.color = col;

		// Scale
		float scale = 1.0f+Mathf.Sin(m_fValue * Mathf.PI) * 0.3f;			
		Vector3 vScale = new Vector3( scale, scale, scale );
		m_image.transform.localScale = vScale;

		// Text
		col = m_text.color;
		// Text alpha goes 1, 0, 1 as m_fValue goes 0, 0.5, 1, so the text swaps at 0.5 while it is
		// invisible.
		float textFade = Mathf.Abs(m_fValue-0.5f)*2.0f; // when satisfies equation, alpha will be at 0.0f (transparent)
		col.a = textFade;
		m_text.text = m_fValue >= 0.5f ? m_textAfter : m_textBefore;
		m_text.color = col;
	}
}
