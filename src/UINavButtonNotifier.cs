/*
 * Draws a count badge over a navigation button, with two spike images spinning and a pulsing glow.
 * SetState stores whether to show the badge, its count and its glow sprite. LateUpdate shows the
 * root once the badge is enabled, the button is interactable and the count is above zero. It hides
 * the root when the badge is disabled or the button stops being interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class UINavButtonNotifier : MonoBehaviour
{
	public PTUIScreenButton m_button = null;
	public GameObject m_root = null;
	public DrateLinMeshPro m_label = null;
	public Image m_glow = null;
	public Sprite m_glowNormal = null;
	public Sprite m_glowAlt = null;
	public GameObject m_spikes1 = null;
	public GameObject m_spikes2 = null;
	
	protected bool m_enabled = false;
	protected bool m_altColor = false;
	
	protected int m_count = -1;
	protected float m_spikeSpin = 0.0f;
	private Transform m_transform;
	private Transform m_button_trans;
	private Transform m_glow_trans;
	private Transform m_spikes1_trans;
	private Transform m_spikes2_trans;
	private UINavButton m_navButton;
	

	/// <summary>
	/// m_count starts at -1, so the first call always writes the label. The glow sprite is swapped
	/// only when altColor differs from the stored flag.
	/// </summary>
	public void SetState(bool enabled, int count = 1, bool altColor = false)
	{
		m_enabled = enabled;
		if (m_count != count)
		{
			m_count = count;
			m_label.text = m_count.ToString();
		}
		if (altColor != m_altColor)
		{
			m_altColor = altColor;
			m_glow.sprite = altColor ? m_glowAlt : m_glowNormal;
		}
	}

	private void Awake()
	{
		m_transform = this.transform;
		m_button_trans = m_button.transform;
		m_spikes1_trans = m_spikes1.transform;
		m_spikes2_trans = m_spikes2.transform;
		m_glow_trans = m_glow.transform;
		m_navButton = m_button.gameObject.GetComponent<UINavButton>();
	}

	public UINavButton GetNavButton()
	{
		return m_navButton;
	}

	
	private void LateUpdate()
	{
		m_spikeSpin += RealTime.deltaTime;

		if (m_root.activeSelf)
		{
			// Copies the button's scale so the badge scales with it.
			m_transform.localScale = m_button_trans.localScale;
			if (!m_enabled || !m_button.IsInteractable())
			{
				m_root.SetActive(false);
			}

			// The spikes turn at 40 and -20 degrees per second.
			m_spikes1_trans.localRotation = Quaternion.Euler(0, 0, m_spikeSpin * 40.0f);
			m_spikes2_trans.localRotation = Quaternion.Euler(0, 0, m_spikeSpin * -20.0f);

			// Glow scale pulses between 0.9 and 1.0.
			m_glow_trans.localScale = Vector3.one * (1.0f + (-0.05f + Mathf.Sin(m_spikeSpin * 6.0f) * 0.05f));
		}
		else
		{
			if (m_enabled && m_button.IsInteractable())
			{
				if (m_count > 0)
				{
					m_root.SetActive(true);
				}
			}
		}
	}
}
