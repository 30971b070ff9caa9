/*
 * Makes an image twinkle: after a random wait it shows the sprite, which grows, fades and spins
 * through one half-sine over about two-thirds of a second, then hides it and waits again,
 * optionally on unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISparkle : MonoBehaviour
{
	public Image m_Sprite;

	public float m_WaitMin = 0.5f;

	public float m_WaitMax = 5f;

	public float m_ScaleMin = 0.5f;

	public float m_ScaleMax = 1f;

	public bool m_useRealtime;

	private Vector3 m_vInitialScale;

	private float m_fWaitTimer;

	private float m_fSparkleTimer;

	private float m_fScale;

	private void Awake()
	{
		m_vInitialScale = base.transform.localScale;
		m_fSparkleTimer = 1f;
		m_fWaitTimer = Random.Range(m_WaitMin, m_WaitMax);
		m_fScale = Random.Range(m_ScaleMin, m_ScaleMax);
		m_Sprite.enabled = false;
	}

	private void Update()
	{
		float num = ((!m_useRealtime) ? Time.deltaTime : Time.unscaledDeltaTime);
		if (m_fWaitTimer > 0f)
		{
			m_fWaitTimer -= num;
			if (m_fWaitTimer <= 0f)
			{
				m_fSparkleTimer = 1f;
				m_fScale = Random.Range(m_ScaleMin, m_ScaleMax);
				m_Sprite.enabled = true;
			}
			else
			{
				return;
			}
		}
		// The timer falls from 1 at 1.5 per second, so a sparkle lasts about 0.67 s; sin(timer ×
		// π) peaks at 1 when the timer is 0.5.
		m_fSparkleTimer -= num * 1.5f;
		if (m_fSparkleTimer >= 0f)
		{
			float num2 = Mathf.Sin(m_fSparkleTimer * Mathf.PI);
			Color color = m_Sprite.color;
			color.a = num2;
			m_Sprite.color = color;
			base.transform.localScale = m_vInitialScale * (num2 * m_fScale);
			base.transform.rotation = Quaternion.Euler(0f, 0f, m_fSparkleTimer * 40f);
		}
		else
		{
			m_fWaitTimer = Random.Range(m_WaitMin, m_WaitMax);
			m_Sprite.enabled = false;
		}
	}
}
