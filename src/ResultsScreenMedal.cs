/*
 * Shows one results medal whose fill image follows a 0 to 1 fill value and which, once full, shows
 * a skull and plays its tweens, sound and particles.
 */
using UnityEngine;

public class ResultsScreenMedal : MonoBehaviour
{
	public UnityEngine.UI.Image		m_baseImage;
	public UnityEngine.UI.Image		m_filledImage;
	public UnityEngine.UI.Image		m_skull;

	public PTUITweener[]			m_tweenOnFilled;
	public PTPauseFriendlyParticleSystem[] m_particles;
	public string					m_audioID;

	// =============================================================================================

	private void Awake()
	{
	}

	public void SetFillState( float fill, bool immediate = false )
	{
		if ( fill <= 0.0f )
		{
			m_filledImage.enabled = false;
			m_skull.gameObject.SetActive( false );
		}
		else if ( fill < 1.0f )
		{
			// Partial fills are squeezed into 0.06 to 0.94, so any non-zero fill shows something
			// and a partial fill never looks full; for example, 0.25 gives 0.28.
			m_filledImage.fillAmount = Mathf.Lerp(0.06f, 0.94f, fill);
			m_filledImage.enabled = true;
			m_skull.gameObject.SetActive( false );
		}
		else
		{
			m_filledImage.fillAmount = 1.0f;
			m_filledImage.enabled = true;

			// The animations run only on the change to full, because later full calls find the
			// skull already active and do nothing more.
			if ( !m_skull.gameObject.activeSelf )
			{
				m_skull.gameObject.SetActive( true );

				// Apply animations
				foreach ( PTUITweener tweenedThing in m_tweenOnFilled )
				{
					tweenedThing.Reset();
					tweenedThing.Play(true);

					if ( immediate )
					{
						tweenedThing.Skip();
					}
					else
					{
						// Do the FX
						PTAudio.GetInstance().Play2D(m_audioID);

						foreach( PTPauseFriendlyParticleSystem particle in m_particles )
						{
							particle.Play();
						}
					}
				}
			}
		}
	}
}
