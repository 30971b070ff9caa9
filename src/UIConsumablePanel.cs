/*
 * Shows how much of one consumable is in stock on a panel and animates its icon. Refresh copies
 * the count and toggle state from game data into labels, sprites and colours, and RefreshIfNeeded
 * runs it only when the stored count no longer matches. Update decays a bounce timer each frame
 * and, after a consume, also shrinks the icon down to zero. The two Trigger methods start the
 * sparkle-and-bounce effect or the smoke-and-shrink effect, and each reports whether it fired.
 */
using UnityEngine;
using TMPro;

public class UIConsumablePanel : MonoBehaviour
{
	public EConsumable m_consumableType;	
	public PTUIScreenButton m_button;
	public TextMeshProUGUI m_counter;
	public TextMeshProUGUI m_nameLabel;
	public UnityEngine.UI.Image m_panel;
	public Sprite m_panelSpriteInactive;
	public Sprite m_panelSpriteActive;
	public GameObject m_plus;
	public UnityEngine.UI.Image m_plusBox;
	public UnityEngine.UI.Image m_activeBlessing;
	public UnityEngine.UI.Image m_inactiveBlessing;
	public PTPauseFriendlyParticleSystem m_sparkles;
    public PTPauseFriendlyParticleSystem m_smoke;
	public GameObject m_iconBounceRoot;
	public Color m_availableColor;
	public Color m_inactiveColor;

	GameDataConsumable m_consumable;
	bool m_toggledOn;
    /// <summary>
    /// Set by TriggerActivateFXIfNeeded or SetPreviouslyActive, it stops the activation effect from
    /// replaying while the item stays toggled on.
    /// </summary>
    bool m_previouslyActive;	

	int m_count;
    float m_bounceTimer;

    bool m_consumed;
    /// <summary>
    /// Starts at 1 (full size) and counts down to 0 once m_consumed is set.
    /// </summary>
    float m_consumedTimer = 1.0f;
    const float k_fConsumedAnimDuration = 0.45f;
	const float k_fIconBounceAmount = 0.2f;

	public void Refresh()
	{
		m_consumable = GameData.GetInstance().GetConsumables().Get(m_consumableType);
		int available = m_consumable.GetCount();
		m_count = available;
		m_toggledOn = false;
		m_consumed = false;
		m_consumedTimer = 1.0f;

		m_nameLabel.text = GameText.Get(m_consumable.GetNameStringId());

		// An item with no stock is never shown as toggled on, whatever its stored toggle flag
		// says.
		if (available > 0)
		{
			m_toggledOn = m_consumable.IsToggledOn();
		}

		if (available > 0)
		{
			m_plusBox.color = m_availableColor;
			m_plus.SetActive(false);
			m_counter.enabled = true;
			m_counter.text = m_consumable.GetCount().ToString();
		}
		else
		{
			m_plusBox.color = m_inactiveColor;
			m_plus.SetActive(true);
			m_counter.enabled = false;
		}

		m_activeBlessing.gameObject.SetActive(m_toggledOn);
		m_inactiveBlessing.gameObject.SetActive(! m_toggledOn);
		m_panel.sprite = m_toggledOn ? m_panelSpriteActive : m_panelSpriteInactive;
	}


	void Update()
	{
		// The timer drops 3 units per second, so a bounce that starts at 1 lasts about a third of
		// a second.
		m_bounceTimer = Mathf.Max(0.0f, m_bounceTimer - RealTime.deltaTime * 3.0f);

		// sin(pi*t) is 0 at both ends and peaks at t = 0.5, which gives a scale of 1.2 mid-bounce
		// and 1.0 at rest.
		float fScale = 1.0f + Mathf.Sin(Mathf.PI * m_bounceTimer) * k_fIconBounceAmount;

		if (m_consumed)
		{
			// Dividing by 0.45 runs the timer from 1 to 0 in 0.45 seconds. The multiplier falls to
			// 0 with a small bump along the way; for example, t = 0.5 gives 0.5 + 0.2 = 0.7.
			m_consumedTimer = Mathf.Max(0.0f, m_consumedTimer - RealTime.deltaTime / k_fConsumedAnimDuration);
			fScale *= m_consumedTimer + Mathf.Sin(Mathf.PI * m_consumedTimer) * k_fIconBounceAmount;
		}

		m_iconBounceRoot.transform.localScale = new Vector3(fScale, fScale, fScale);
	}

	public void RefreshIfNeeded()
	{
		// Check the cached count variable against our count each render frame to see if we've changed
		m_consumable = GameData.GetInstance().GetConsumables().Get(m_consumableType);
		int available = m_consumable.GetCount();
		// Refresh also clears m_consumed and resets the consume timer, so a change in count during
		// the shrink puts the icon back to full size.
		if (available != m_count)
		{
			Refresh();
		}
	}

	public void IconTapped()
	{
		PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
		UIScreen_PreMission.GetInstance().GoToShop(m_consumableType);
	}

    // If we need to, switch states for playing the activation FX
	public bool TriggerActivateFXIfNeeded()
	{
		// Fires only on the move into the toggled-on state; after that, m_previouslyActive holds
		// it off.
		if (m_toggledOn && !m_previouslyActive)
		{
            m_previouslyActive = true;
			m_sparkles.Play();
			m_bounceTimer = 1.0f;           

            return true;
		}

        return false;
	}

    // Called when we enter the Mission Prep screen instead of TriggerActivateFXIfNeeded()
    public void SetPreviouslyActive(bool prevActive)
    {
        m_previouslyActive = prevActive;
    }

	public void SetInteractible(bool enable)
	{
		m_button.SetInteractable(enable);
	}

    public bool TriggerConsumeBlessingAnimIfNeeded()
    {
        if (m_toggledOn)
        {
            // Refresh runs first so the counter shows the count after consuming. It also resets
            // the consume timer to 1, so the shrink in Update starts from full size. The active
            // blessing is then forced on, whatever toggle state Refresh read.
            Refresh();

            m_activeBlessing.gameObject.SetActive(true);
            m_inactiveBlessing.gameObject.SetActive(false);
            m_consumed = true;
            m_smoke.Play();

            return true;
        }

        return false;
    }
}
