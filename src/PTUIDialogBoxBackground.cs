/*
 * Fades a RawImage's alpha up to a cap or down to zero, stepped each frame by a signed rate times
 * RealTime.deltaTime. FadeIn activates the object and sets a positive rate, while FadeOut sets a
 * negative one. When the fade reaches zero, Reset deactivates the object and sets the cap back to
 * 1, so SetMaxAlpha has to be called again for every fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class PTUIDialogBoxBackground : MonoBehaviour
{
	protected float m_fFadeAmount;
	protected float m_fFadeRate;
    protected float m_fMaxAlpha = 1.0f;
	[SerializeField]
    protected RawImage m_image;
	[SerializeField]
	private float FadeSpeed = 1.0f;

    //------------------------------------------------------------------------------------------------
    public virtual void Update()
    {
		float fDeltaTime = RealTime.deltaTime;

		// A zero rate means no fade is running, so the image colour is written only while fading.
		if(m_fFadeRate != 0)
		{
			m_fFadeAmount += fDeltaTime * m_fFadeRate;
			
			// Once the cap is reached, the rate is zeroed to stop the fade. For example, with a
			// cap of 0.6 and FadeSpeed 1, a fade-in from 0 stops after 0.6 seconds of RealTime.
			if(m_fFadeAmount >= m_fMaxAlpha)
			{
				m_fFadeAmount = m_fMaxAlpha;
				m_fFadeRate = 0.0f;
			}
			else if(m_fFadeAmount <= 0.0f)
			{
				// Reset zeroes m_fFadeAmount before the alpha is written below, so a finished
				// fade-out leaves the image fully transparent rather than slightly negative.
				Reset();
			}

			Color col = m_image.color;
			col.a = m_fFadeAmount;
			m_image.color = col;
		}
		else if(m_fFadeAmount <= 0.0f)
		{
			// Something's gone really wrong - deactivate the game object!
			gameObject.SetActive(false);
		}
    }

	//------------------------------------------------------------------------------------------------
	public void Reset()
	{
        EnableEffect(false);

		gameObject.SetActive(false);

		m_fFadeRate = 0.0f;
        m_fFadeAmount = 0.0f;
        m_fMaxAlpha = 1.0f;;
	}
	
	//------------------------------------------------------------------------------------------------
	public void FadeIn()
	{
		gameObject.SetActive(true);

		m_fFadeRate = FadeSpeed;
		
        EnableEffect(true);
	}

    protected virtual void EnableEffect(bool enable)
    {
        
    }

	//------------------------------------------------------------------------------------------------
	public void FadeOut()
	{
		m_fFadeRate = -FadeSpeed;
    }


    public bool IsVisible()
	{
		return m_fFadeAmount > 0.0f;
	}

    public void SetMaxAlpha(float maxAlpha)
    {
        // Only Update's clamp reads this value, and Reset sets it back to 1.
        m_fMaxAlpha = maxAlpha;
    }

	/// <summary>
	/// Snaps the background to invisible and deactivates it at once, with no fade, but leaves the
	/// rate and cap untouched.
	/// </summary>
	public void ZeroAlpha()
	{
		m_fFadeAmount = 0.0f;
		Color colBG = m_image.color;
		colBG.a = 0.0f;
		m_image.color = colBG;
		gameObject.SetActive(false);
	}
}
