/*
 * A tween that fades in an image and makes it pop in scale. Play does nothing while the object is
 * inactive; otherwise it starts the base tween, an optional 2D sound and every listed particle
 * system.
 */
using UnityEngine;

public class ResultsBoosterTweener : PTTweener
{
    public UnityEngine.UI.Image m_image;
	public PTPauseFriendlyParticleSystem[] m_particles;
	public string m_audioID = string.Empty;

    public void Init(bool active)
    {
        gameObject.SetActive(active);
        Reset();
    }

	public override void Play(bool bForward)
    {
        if (gameObject.activeSelf)
        {
            base.Play(bForward);
			// An empty audio ID means the tween plays with no sound.
			if (m_audioID != string.Empty)
			{
				PTAudio.GetInstance().Play2D(m_audioID, 1.0f);
			}
			foreach (PTPauseFriendlyParticleSystem particleSystem in m_particles)
			{
				particleSystem.Play();
			}
        }
    }

    /// <summary>
    /// Applies the current alpha and scale.
    /// </summary>
    public override void ApplyValue()
    {
        Color color = m_image.color;
        color.a = PTMath.EaseIn(m_fValue);
        m_image.color = color;

		// The scale peaks halfway through the tween: an m_fValue of 0.5 gives 1 + sin(pi/2)*0.3 =
		// 1.3, and both 0 and 1 give 1.
		float fScale = 1f + (Mathf.Sin(m_fValue * Mathf.PI) * 0.3f);
        Vector3 vScale = new Vector3(fScale, fScale, fScale);
        m_image.transform.localScale = vScale;
    }

}
